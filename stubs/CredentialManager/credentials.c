/*
 * Stand-in for the Windows Credential Manager (advapi32's CredWriteW, CredReadW, CredFree, CredDeleteW), a Windows
 * host that Mono lacks. Written from this product's callers (003 InteropCredentialMethods, ManagedCredential); not
 * Windows' code. Mono finds it through the <dllmap> in TelneLor.Server.Common.dll.config.
 * Each credential (type, target, user name, blob, persist) is kept for the current user in one file,
 * ~/.config/TelneLor/credentials, so a credential written in one run is read in the next. A failing call returns
 * FALSE and leaves the Win32 error in errno, which Mono's SetLastError reads.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_NOT_FOUND 1168

typedef uint16_t WCHAR;

/* The CREDENTIALW structure, laid out as the product's Credential struct marshals it. */
typedef struct {
    uint32_t Flags;
    uint32_t Type;
    WCHAR *TargetName;
    WCHAR *Comment;
    uint32_t LastWrittenLow, LastWrittenHigh;
    uint32_t CredentialBlobSize;
    uint8_t *CredentialBlob;
    uint32_t Persist;
    uint32_t AttributeCount;
    void *Attributes;
    WCHAR *TargetAlias;
    WCHAR *UserName;
} CREDENTIALW;

/* One stored credential: the strings are kept as UTF-16 with their length in characters. */
typedef struct {
    uint32_t type, persist, targetLength, userLength, blobSize;
    WCHAR *target, *user;
    uint8_t *blob;
} Entry;

typedef struct {
    Entry *items;
    size_t count;
} Store;

static size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s && s[n]) n++;
    return n;
}

static void *copy(const void *source, size_t size)
{
    void *result = malloc(size ? size : 1);
    if (size) memcpy(result, source, size);
    return result;
}

static void store_path(char *path, size_t size, int createFolder)
{
    const char *home = getenv("HOME");
    snprintf(path, size, "%s/.config", home ? home : ".");
    if (createFolder) mkdir(path, 0700);
    strncat(path, "/TelneLor", size - strlen(path) - 1);
    if (createFolder) mkdir(path, 0700);
    strncat(path, "/credentials", size - strlen(path) - 1);
}

static int read_field(FILE *file, void **data, uint32_t size)
{
    *data = malloc(size ? size : 1);
    return size == 0 || fread(*data, 1, size, file) == size;
}

/* File format: per entry five uint32 (type, persist, target length, user length, blob size), then the target and
   user name in UTF-16 and the blob. A missing file is an empty store. */
static void load(Store *store)
{
    char path[4096];
    Entry entry;
    FILE *file;
    store->items = NULL;
    store->count = 0;
    store_path(path, sizeof path, 0);
    if (!(file = fopen(path, "rb"))) return;
    while (fread(&entry, sizeof(uint32_t), 5, file) == 5) {
        if (!read_field(file, (void **)&entry.target, entry.targetLength * sizeof(WCHAR))
            || !read_field(file, (void **)&entry.user, entry.userLength * sizeof(WCHAR))
            || !read_field(file, (void **)&entry.blob, entry.blobSize)) break;
        store->items = realloc(store->items, (store->count + 1) * sizeof(Entry));
        store->items[store->count++] = entry;
    }
    fclose(file);
}

static int save(Store *store)
{
    char path[4096], temporary[4200];
    size_t i;
    FILE *file;
    store_path(path, sizeof path, 1);
    snprintf(temporary, sizeof temporary, "%s.new", path);
    if (!(file = fopen(temporary, "wb"))) return 0;
    chmod(temporary, 0600);
    for (i = 0; i < store->count; i++) {
        Entry *entry = &store->items[i];
        fwrite(entry, sizeof(uint32_t), 5, file);
        fwrite(entry->target, sizeof(WCHAR), entry->targetLength, file);
        fwrite(entry->user, sizeof(WCHAR), entry->userLength, file);
        fwrite(entry->blob, 1, entry->blobSize, file);
    }
    if (fclose(file) != 0) return 0;
    return rename(temporary, path) == 0;
}

static void release(Entry *entry)
{
    free(entry->target);
    free(entry->user);
    free(entry->blob);
}

static void unload(Store *store)
{
    size_t i;
    for (i = 0; i < store->count; i++) release(&store->items[i]);
    free(store->items);
}

/* Index of the credential of that target and type, or -1. */
static long find(Store *store, const WCHAR *target, uint32_t type)
{
    size_t i, length = wlen(target);
    for (i = 0; i < store->count; i++) {
        Entry *entry = &store->items[i];
        if (entry->type == type && entry->targetLength == length
            && memcmp(entry->target, target, length * sizeof(WCHAR)) == 0) return (long)i;
    }
    return -1;
}

/* Loads the store and finds the credential; a missing one leaves the store unloaded and ERROR_NOT_FOUND in errno. */
static long load_and_find(Store *store, const WCHAR *target, uint32_t type)
{
    long index;
    load(store);
    index = find(store, target, type);
    if (index < 0) {
        unload(store);
        errno = ERROR_NOT_FOUND;
    }
    return index;
}

int CredWriteW(const CREDENTIALW *credential, uint32_t flags)
{
    Store store;
    Entry entry;
    long index;
    int written;
    (void)flags;
    load(&store);
    entry.type = credential->Type;
    entry.persist = credential->Persist;
    entry.targetLength = (uint32_t)wlen(credential->TargetName);
    entry.userLength = (uint32_t)wlen(credential->UserName);
    entry.blobSize = credential->CredentialBlobSize;
    entry.target = copy(credential->TargetName, entry.targetLength * sizeof(WCHAR));
    entry.user = copy(credential->UserName, entry.userLength * sizeof(WCHAR));
    entry.blob = copy(credential->CredentialBlob, entry.blobSize);
    index = find(&store, credential->TargetName, credential->Type);
    if (index < 0) {
        store.items = realloc(store.items, (store.count + 1) * sizeof(Entry));
        index = (long)store.count++;
    } else {
        release(&store.items[index]);
    }
    store.items[index] = entry;
    written = save(&store);
    unload(&store);
    return written;
}

/* Returns one allocation, the structure followed by its strings and blob, which CredFree releases. */
int CredReadW(const WCHAR *target, uint32_t type, int flags, CREDENTIALW **credential)
{
    Store store;
    Entry *entry;
    CREDENTIALW *result;
    uint8_t *next;
    long index;
    (void)flags;
    if ((index = load_and_find(&store, target, type)) < 0) return 0;
    entry = &store.items[index];
    result = calloc(1, sizeof(CREDENTIALW) + (entry->targetLength + entry->userLength + 2) * sizeof(WCHAR) + entry->blobSize);
    next = (uint8_t *)(result + 1);
    result->Type = entry->type;
    result->Persist = entry->persist;
    result->TargetName = (WCHAR *)next;
    memcpy(next, entry->target, entry->targetLength * sizeof(WCHAR));
    next += (entry->targetLength + 1) * sizeof(WCHAR);
    result->UserName = (WCHAR *)next;
    memcpy(next, entry->user, entry->userLength * sizeof(WCHAR));
    next += (entry->userLength + 1) * sizeof(WCHAR);
    result->CredentialBlobSize = entry->blobSize;
    result->CredentialBlob = entry->blobSize ? next : NULL;
    memcpy(next, entry->blob, entry->blobSize);
    unload(&store);
    *credential = result;
    return 1;
}

int CredFree(void *buffer)
{
    free(buffer);
    return 1;
}

int CredDeleteW(const WCHAR *target, uint32_t type, int flags)
{
    Store store;
    long index;
    int written;
    (void)flags;
    if ((index = load_and_find(&store, target, type)) < 0) return 0;
    release(&store.items[index]);
    store.items[index] = store.items[--store.count];
    written = save(&store);
    unload(&store);
    return written;
}
