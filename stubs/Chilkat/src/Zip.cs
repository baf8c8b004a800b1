// Stand-in for Chilkat's Zip class (ChilkatDotNet4): written from this product's callers; not the library's code.
// Hands on to DotNetZip. Encryption 4 with EncryptKeyLength 128 or 256 writes WinZip AES entries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zip;

namespace Chilkat
{
    /// <summary>
    /// A zip archive opened from a file or memory, or started new. Entries appended in this
    /// session are written with the encryption set when the archive is written; entries that
    /// were already in an opened archive are written back as they were.
    /// </summary>
    public class Zip : IDisposable
    {
        /// <summary>The Encryption value for WinZip AES.</summary>
        private const int AesEncryption = 4;

        private ZipFile archive;
        private string zipPath;
        private readonly List<Ionic.Zip.ZipEntry> appended = new List<Ionic.Zip.ZipEntry>();

        public Zip()
        {
            LastErrorText = string.Empty;
            EncryptKeyLength = 128;
        }

        /// <summary>What went wrong in the last call that failed.</summary>
        public string LastErrorText { get; private set; }

        /// <summary>0 writes entries unencrypted; 4 writes WinZip AES entries.</summary>
        public int Encryption { get; set; }

        /// <summary>The AES key length in bits: 128 or 256.</summary>
        public int EncryptKeyLength { get; set; }

        /// <summary>The password for entries this archive writes; none writes them unencrypted.</summary>
        public string EncryptPassword { get; set; }

        /// <summary>The password for reading encrypted entries.</summary>
        public string DecryptPassword { get; set; }

        /// <summary>
        /// Unlocking is the library's own licence with its vendor; here there is nothing to
        /// unlock, so the call succeeds.
        /// </summary>
        public bool UnlockComponent(string unlockCode)
        {
            return true;
        }

        /// <summary>
        /// Starts an empty archive that WriteZip writes to zipPath.
        /// </summary>
        public bool NewZip(string zipPath)
        {
            CloseZip();
            archive = CreateArchive();
            this.zipPath = zipPath;
            return Succeeded();
        }

        /// <summary>
        /// Opens an existing archive; WriteZip writes it back to the same file.
        /// </summary>
        public bool OpenZip(string zipPath)
        {
            CloseZip();
            try
            {
                archive = ZipFile.Read(zipPath);
                this.zipPath = zipPath;
                return Succeeded();
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public bool OpenFromMemory(byte[] data)
        {
            CloseZip();
            try
            {
                archive = ZipFile.Read(new MemoryStream(data));
                return Succeeded();
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        /// <summary>
        /// Appends an entry holding the bytes; an entry of the same name is replaced.
        /// </summary>
        public ZipEntry AppendData(string fileName, byte[] data)
        {
            if (!RequireArchive())
            {
                return null;
            }
            try
            {
                return new ZipEntry(this, Track(archive.UpdateEntry(fileName, data)));
            }
            catch (Exception ex)
            {
                Failed(ex);
                return null;
            }
        }

        /// <summary>
        /// Appends an entry holding the text in the named character set.
        /// </summary>
        public ZipEntry AppendString2(string fileName, string str, string charset)
        {
            try
            {
                return AppendData(fileName, Encoding.GetEncoding(charset).GetBytes(str));
            }
            catch (ArgumentException ex)
            {
                Failed(ex);
                return null;
            }
        }

        /// <summary>
        /// Appends the files that match a path with wildcards (or one file's path), named by
        /// their path below the pattern's folder. False when no file matched.
        /// </summary>
        public bool AppendFiles(string filePattern, bool recurse)
        {
            if (!RequireArchive())
            {
                return false;
            }
            try
            {
                string directory = Path.GetDirectoryName(filePattern);
                if (string.IsNullOrEmpty(directory))
                {
                    directory = Directory.GetCurrentDirectory();
                }
                string pattern = Path.GetFileName(filePattern);
                if (!Directory.Exists(directory))
                {
                    LastErrorText = "Directory not found: " + directory;
                    return false;
                }
                var files = Directory.GetFiles(directory, pattern, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                if (files.Length == 0)
                {
                    LastErrorText = "No files matched: " + filePattern;
                    return false;
                }
                string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (var file in files)
                {
                    string relative = Path.GetFullPath(file).Substring(root.Length);
                    string entryFolder = Path.GetDirectoryName(relative);
                    Track(archive.UpdateFile(file, string.IsNullOrEmpty(entryFolder) ? string.Empty : entryFolder));
                }
                return Succeeded();
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public ZipEntry FirstEntry()
        {
            if (!RequireArchive())
            {
                return null;
            }
            var first = archive.Entries.FirstOrDefault();
            if (first == null)
            {
                LastErrorText = "The archive has no entries.";
                return null;
            }
            return new ZipEntry(this, first);
        }

        public ZipEntry GetEntryByName(string entryName)
        {
            if (!RequireArchive())
            {
                return null;
            }
            var entry = archive[entryName];
            if (entry == null)
            {
                LastErrorText = "No entry named " + entryName;
                return null;
            }
            return new ZipEntry(this, entry);
        }

        /// <summary>
        /// Extracts the entries whose names match the wildcard pattern into dirPath, overwriting
        /// files there. False when an entry cannot be extracted, for example with a wrong password.
        /// </summary>
        public bool ExtractMatching(string dirPath, string pattern)
        {
            if (!RequireArchive())
            {
                return false;
            }
            var match = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
            try
            {
                foreach (var entry in archive.Entries.Where(e => match.IsMatch(e.FileName)))
                {
                    entry.ExtractWithPassword(dirPath, ExtractExistingFileAction.OverwriteSilently, DecryptPassword);
                }
                return Succeeded();
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public byte[] WriteToMemory()
        {
            if (!RequireArchive() || !ApplyEncryption())
            {
                return null;
            }
            try
            {
                using (var stream = new MemoryStream())
                {
                    archive.Save(stream);
                    Succeeded();
                    return stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Failed(ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the archive to the file named by NewZip or OpenZip.
        /// </summary>
        public bool WriteZip()
        {
            if (!RequireArchive() || !ApplyEncryption())
            {
                return false;
            }
            if (string.IsNullOrEmpty(zipPath))
            {
                LastErrorText = "The archive has no file name; it was opened from memory.";
                return false;
            }
            try
            {
                archive.Save(zipPath);
                return Succeeded();
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        public bool WriteZipAndClose()
        {
            bool written = WriteZip();
            CloseZip();
            return written;
        }

        public void CloseZip()
        {
            if (archive != null)
            {
                archive.Dispose();
                archive = null;
            }
            appended.Clear();
            zipPath = null;
        }

        public void Dispose()
        {
            CloseZip();
        }

        internal string CurrentDecryptPassword
        {
            get { return DecryptPassword; }
        }

        internal bool Succeeded()
        {
            LastErrorText = string.Empty;
            return true;
        }

        internal bool Failed(Exception ex)
        {
            LastErrorText = ex is BadPasswordException ? "Invalid password. " + ex.Message : ex.Message;
            return false;
        }

        private static ZipFile CreateArchive()
        {
            return new ZipFile(Encoding.UTF8) { AlternateEncodingUsage = ZipOption.AsNecessary };
        }

        private Ionic.Zip.ZipEntry Track(Ionic.Zip.ZipEntry entry)
        {
            appended.Remove(entry);
            appended.Add(entry);
            return entry;
        }

        private bool RequireArchive()
        {
            if (archive == null)
            {
                LastErrorText = "No archive is open; call NewZip, OpenZip or OpenFromMemory first.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the encryption on the entries appended in this session, as the archive is written.
        /// </summary>
        private bool ApplyEncryption()
        {
            var algorithm = EncryptionAlgorithm.None;
            if (Encryption == AesEncryption && !string.IsNullOrEmpty(EncryptPassword))
            {
                if (EncryptKeyLength == 256)
                {
                    algorithm = EncryptionAlgorithm.WinZipAes256;
                }
                else if (EncryptKeyLength == 128)
                {
                    algorithm = EncryptionAlgorithm.WinZipAes128;
                }
                else
                {
                    LastErrorText = "Unsupported AES key length: " + EncryptKeyLength;
                    return false;
                }
            }
            else if (Encryption != 0 && Encryption != AesEncryption)
            {
                LastErrorText = "Unsupported encryption: " + Encryption;
                return false;
            }
            foreach (var entry in appended)
            {
                entry.Password = algorithm == EncryptionAlgorithm.None ? null : EncryptPassword;
                entry.Encryption = algorithm;
            }
            return true;
        }
    }
}
