/*
 * Backs up and restores the server's database file through a password-encrypted Chilkat zip
 * archive, in two phases each. BackupPrepare writes the archive with the database file in it.
 * BackupFinish reopens that archive and adds serialized metadata: unattended certificates, sync
 * source credentials and settings. RestorePrepare saves a few settings from the current database,
 * moves that database aside and extracts the archived one, then writes the saved settings back.
 * RestoreFinish reads the metadata, accepting only known types, and applies it to the restored
 * data. The password and filepath fields set by a Prepare call are read by the matching Finish
 * call, and outcomes go out through two named events.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using Chilkat;
using Csla;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.Executive
{
    /// <summary>
    /// Recovery class which represents backup and restore operations on server data.
    /// </summary>
    public static class Recovery
    {
        /// <summary>
        /// Shared by this class and the nested RecoveryMetadata class, which logs through it.
        /// </summary>
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Every Windows event log entry written here, success or failure, uses this one id.
        /// </summary>
        private static readonly EventLogger.EventId recoveryEventID = EventLogger.EventId.RecoveryEvent;

        private static readonly int chilkatEncryptionType = 4; // 4 - AES encryption
        private static readonly int chilkatEncryptionKeyLength = 256; // 256 - 256 bit, 128 - 128 bit
        /// <summary>
        /// Because this is true, every archive opened here sets the encryption properties and the
        /// stored password before reading or writing entries.
        /// </summary>
        private static readonly bool useEncryption = true;
        /// <summary>
        /// BackupFinish writes the metadata entry under this name and RestoreFinish looks it up by
        /// the same name.
        /// </summary>
        private static readonly string metadataFilename = "metadata.bin";
        /// <summary>
        /// The live database file is located by combining this directory with Database.DBFILENAME,
        /// and restore extracts into the same directory.
        /// </summary>
        private static readonly string currentLocation = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Keys read from the current database before a restore and written back after extraction,
        /// so the restored database keeps this server's own values for them. Values stay null until
        /// GetCachedSettings fills them. All five also appear in RecoveryMetadata.ignoredSettings,
        /// so RestoreFinish does not overwrite them.
        /// </summary>
        private static readonly Dictionary<string, string> _cachedSettings = new Dictionary<string, string>() {
            { "General_CertificateThumbprint", null },
            { "CW_ServerHost", null },
            { "CW_MobileGatewayHost",  null },
            { "CentralServer_OTIProxyCSLAHost" , null },
            { "CentralServer_TcpServerIpAddress", null }
        };

        /// <summary>
        /// Set to true only as the last step of a BackupPrepare call that did not throw.
        /// </summary>
        public static bool BackupActive { get; private set; } = false;
        /// <summary>
        /// Set to true only as the last step of a RestorePrepare call that got through every check.
        /// </summary>
        public static bool RestoreActive { get; private set; } = false;

        /// <summary>
        /// Set by BackupPrepare or RestorePrepare and read by the matching Finish method, so a
        /// Finish call works on whatever the last Prepare call stored.
        /// </summary>
        private static string password;
        private static string filepath;
        /// <summary>
        /// Named events that let other processes learn the outcome; the public methods report
        /// failure only through these, never by throwing.
        /// </summary>
        private static EventWaitHandle backupSuccessEvent;
        private static EventWaitHandle backupFailEvent;

        /// <summary>
        /// Creates the two named events, or opens them if they already exist. createdNew is not
        /// inspected, so an existing event is used as it stands.
        /// </summary>
        static Recovery()
        {
            // World SID with FullControl lets processes under any account open, wait on and set
            // the events.
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var ruleEvent = new EventWaitHandleAccessRule(everyone, EventWaitHandleRights.FullControl, AccessControlType.Allow);
            var rulesecurity = new EventWaitHandleSecurity();
            bool createdNew;
            rulesecurity.AddAccessRule(ruleEvent);
            // AutoReset: each Set releases a single waiting thread and then resets, so one signal
            // is consumed by one waiter.
            backupSuccessEvent = new EventWaitHandle(false, EventResetMode.AutoReset, CommonConstants.BackupSuccessEventName, out createdNew, rulesecurity);
            backupFailEvent = new EventWaitHandle(false, EventResetMode.AutoReset, CommonConstants.BackupFailEventName, out createdNew, rulesecurity);
        }

        /// <summary>
        /// Prepare for server data backup operation before copyinging of database.
        /// </summary>
        /// <param name="password">Password for archive, null means no encryption.</param>
        /// <param name="filepath">Filepath for backup archive.</param>
        public static void BackupPrepare(string password, string filepath)
        {
            // Every exception is caught, logged and turned into a fail event, so the caller sees a
            // normal return even when the backup failed.
            try
            {
                log.Info("BackupPrepare called. Starting BACKUP.");

                Recovery.password = password;
                Recovery.filepath = filepath;

                // Creates any missing folders in the target path; if they already exist, nothing
                // happens.
                var directory = Path.GetDirectoryName(filepath);
                Directory.CreateDirectory(directory);

                log.Debug("Copying database.");

                using (Zip zip = new Zip())
                {
                    zip.UnlockComponent("CHILKAT_UNLOCK_CODE");

                    // NewZip only starts an empty archive in memory aimed at filepath; nothing is
                    // on disk until WriteZipAndClose.
                    zip.NewZip(filepath);

                    if (useEncryption)
                    {
                        // The encryption properties are set before the entry is appended and
                        // written, so the database entry is stored AES-encrypted with the given
                        // password.
                        zip.Encryption = chilkatEncryptionType;
                        zip.EncryptKeyLength = chilkatEncryptionKeyLength;
                        zip.EncryptPassword = password;
                    }

                    var file = Path.Combine(currentLocation, Database.DBFILENAME);
                    // Recursion is off and a false result means no file matched, which is reported
                    // as a missing database.
                    if (zip.AppendFiles(file, false) == false)
                        throw new FileNotFoundException("Database file was not found.", file);

                    if (!zip.WriteZipAndClose())
                        throw new IOException("Unable to write backup archive. " + zip.LastErrorText);
                }

                log.Debug("Copying database completed.");

                // Confirms the archive really landed on disk before the prepare phase is marked
                // done.
                if (!File.Exists(filepath))
                    throw new FileNotFoundException("Backup file was not found.", filepath);

                log.Info("BackupPrepare completed.");

                BackupActive = true;
            }
            catch (Exception ex)
            {
                log.Error("Backup failed.", ex);
                EventLogger.Instance.LogWarning("Backup failed.", recoveryEventID);
                backupFailEvent.Set();
            }
        }

        /// <summary>
        /// Finish server data backup after copying of database.
        /// </summary>
        public static void BackupFinish()
        {
            try
            {
                log.Info("BackupFinish called. Finishing backup.");

                // Metadata is read from the live business objects at finish time, not when the
                // archive was first written.
                RecoveryMetadata metadata = RecoveryMetadata.CreateMetadata();
                byte[] data = RecoveryMetadata.SerializeToBinary(metadata);

                using (Chilkat.Zip zip = new Chilkat.Zip())
                {
                    zip.UnlockComponent("CHILKAT_UNLOCK_CODE");

                    // Reopens the archive BackupPrepare wrote at the stored filepath; if that
                    // phase failed, this open fails and ends up in the catch block.
                    if (!zip.OpenZip(filepath))
                        throw new IOException("Unable to open backup archive. " + zip.LastErrorText);

                    // A new Zip object carries no encryption settings, so they are set again with
                    // the same password to encrypt the metadata entry like the database entry.
                    if (useEncryption)
                    {
                        zip.Encryption = chilkatEncryptionType;
                        zip.EncryptKeyLength = chilkatEncryptionKeyLength;
                        zip.EncryptPassword = password;
                    }

                    // AppendData returns the new entry, or null on failure.
                    if (zip.AppendData(metadataFilename, data) == null)
                        throw new IOException("Unable to add metadata to backup archive. " + zip.LastErrorText);
                    // Rewrites the archive so that it holds the database entry and the metadata
                    // entry.
                    if (!zip.WriteZipAndClose())
                        throw new IOException("Unable to write backup archive. " + zip.LastErrorText);
                }

                log.Info("BackupFinish completed. Backup successfully completed.");
                EventLogger.Instance.LogInfo("Backup sucessful.", recoveryEventID);

                // A successful finish is the only place in the backup path that signals success.
                backupSuccessEvent.Set();
            }
            catch (Exception ex)
            {
                log.Error("Backup failed", ex);
                EventLogger.Instance.LogWarning("Backup failed.", recoveryEventID);
                backupFailEvent.Set();
            }
        }

        /// <summary>
        /// Prepare for server data restore operation before restoring of database.
        /// </summary>
        /// <param name="password">Password for archive, null means no encryption.</param>
        /// <param name="filepath">Filepath for restore archive.</param>
        public static void RestorePrepare(string password, string filepath)
        {
            // Declared outside the try so the catch block can hand it to RollbackDatabase. It
            // stays null until the old database has been renamed, and rollback then does nothing.
            string newFile = null;
            try
            {
                log.Info("RestorePrepare called. Starting RESTORE.");

                Recovery.password = password;
                Recovery.filepath = filepath;

                if (!File.Exists(filepath))
                    throw new FileNotFoundException("Backup file was not found.", filepath);

                log.Debug("Reading pairing certificate thumbprint and rest settings.");

                // Must run before the database file is replaced, because afterwards the database
                // holds the backed-up server's values.
                GetCachedSettings();

                // A missing thumbprint stops the restore before the database is touched. It
                // signals failure and returns without throwing.
                if (string.IsNullOrEmpty(_cachedSettings["General_CertificateThumbprint"]))
                {
                    log.Error("Failed to get pairing certificate thumbprint.");
                    EventLogger.Instance.LogWarning("Restore failed.", recoveryEventID);
                    backupFailEvent.Set();
                    return;
                }

                var file = Path.Combine(currentLocation, Database.DBFILENAME);

                using (Zip zip = new Zip())
                {
                    zip.UnlockComponent("CHILKAT_UNLOCK_CODE");

                    zip.OpenZip(filepath);

                    if (useEncryption)
                    {
                        zip.Encryption = chilkatEncryptionType;
                        zip.EncryptKeyLength = chilkatEncryptionKeyLength;
                        // Reading an encrypted archive needs DecryptPassword; the encryption type
                        // and key length match those used when writing.
                        zip.DecryptPassword = password;
                    }

                    // Picks a name that does not exist yet. For example, if "<db>.old0" already
                    // exists, the current database goes to "<db>.old1", and older copies are kept.
                    newFile = FindNextAvailableFilename(file + ".old");

                    log.DebugFormat("Moving old database to {0}", newFile);
                    // When there is no current database, nothing is moved and newFile never comes
                    // to exist.
                    if (File.Exists(file))
                        File.Move(file, newFile);

                    log.Debug("Restoring new database.");
                    // Extracts the entry matching the database file name into the application
                    // directory; it returns false if that fails, for example on a wrong password.
                    if (zip.ExtractMatching(currentLocation, Database.DBFILENAME) == false)
                    {
                        log.DebugFormat("Rollback database.");
                        // Puts the previous database back under its original name so the server
                        // keeps its old data.
                        File.Move(newFile, file);
                        // Looks for Chilkat's "Invalid password" text to tell a wrong password
                        // apart from other errors in the log.
                        log.ErrorFormat("{0} Unable to decrypt backup archive.", zip.LastErrorText.Contains("Invalid password") ? "Wrong password!" : "Unknown error.");
                        log.DebugFormat("Chilkat last error: {0}", zip.LastErrorText);
                        EventLogger.Instance.LogWarning("Restore failed.", recoveryEventID);
                        backupFailEvent.Set();
                        return;
                    }

                    zip.CloseZip();
                }

                // Guards against an extraction that reported success but produced no database
                // file.
                if (!File.Exists(file))
                    throw new FileNotFoundException("Database file was not restored.", file);

                log.Debug("Saving pairing certificate thumbprint and rest settings.");

                // Writes the saved machine-specific values into the newly extracted database; any
                // update that does not hit exactly one row fails the restore.
                if (!ApplyCachedSettings())
                {
                    log.Error("Failed to write server pairng certificate thumbprint and rest settings.");
                    // Deletes the restored database and brings back the renamed original.
                    RollbackDatabase(newFile);
                    EventLogger.Instance.LogWarning("Restore failed.", recoveryEventID);
                    backupFailEvent.Set();
                    return;
                }

                log.Info("RestorePrepare completed.");

                // Set only after extraction and the settings write-back both succeeded.
                RestoreActive = true;
            }
            catch (Exception ex)
            {
                log.Error("Restore failed.", ex);
                RollbackDatabase(newFile);
                EventLogger.Instance.LogWarning("Restore failed.", recoveryEventID);
                backupFailEvent.Set();
            }
        }

        /// <summary>
        /// Finish server data restore after restoring of database.
        /// </summary>
        public static void RestoreFinish()
        {
            // A failure here signals the fail event but does not roll the database back; the
            // restored file stays in place.
            try
            {
                log.Info("RestoreFinish called. Finishing restore.");

                RecoveryMetadata metadata;

                using (Chilkat.Zip zip = new Chilkat.Zip())
                {
                    zip.UnlockComponent("CHILKAT_UNLOCK_CODE");

                    // Reopens the archive chosen in RestorePrepare, using the stored filepath and
                    // password.
                    zip.OpenZip(filepath);

                    if (useEncryption)
                    {
                        zip.Encryption = chilkatEncryptionType;
                        zip.EncryptKeyLength = chilkatEncryptionKeyLength;
                        zip.DecryptPassword = password;
                    }

                    log.Debug("Extracting metadata.");
                    // Returns null when the archive has no metadata entry, for example one whose
                    // BackupFinish never ran.
                    ZipEntry entry = zip.GetEntryByName(metadataFilename);
                    if (entry == null)
                    {
                        log.Error("Restore metadata was not found in backup archive");
                        log.DebugFormat("Chilkat last error: {0}", zip.LastErrorText);
                        EventLogger.Instance.LogWarning("Restore failed.", recoveryEventID);
                        backupFailEvent.Set();
                        return;
                    }

                    // Inflate decompresses the entry, using the decrypt password, into a byte
                    // array in memory.
                    byte[] data = entry.Inflate();

                    if (data.Length == 0)
                    {
                        log.Error("Empty metadata found in backup archive.");
                        log.DebugFormat("Chilkat last error: {0}", zip.LastErrorText);
                        EventLogger.Instance.LogWarning("Restore failed.", recoveryEventID);
                        backupFailEvent.Set();
                        return;
                    }

                    log.Debug("Deserializing metadata.");
                    // Deserializes through RecoveryMetadataBinder, which rejects any type not on
                    // its list with a SerializationException that the catch block reports.
                    metadata = RecoveryMetadata.DeserializeFromBinary(data);

                    zip.CloseZip();
                }

                // Applied after the archive is closed. It writes into the database that
                // RestorePrepare just put in place.
                metadata.RestoreMetadata();

                log.Info("RestoreFinish completed. Restore successfully completed.");
                EventLogger.Instance.LogInfo("Restore sucessful.", recoveryEventID);

                backupSuccessEvent.Set();
            }
            catch (Exception ex)
            {
                log.Error("Restore failed.", ex);
                EventLogger.Instance.LogWarning("Restore failed.", recoveryEventID);
                backupFailEvent.Set();
            }
        }

        /// <summary>
        /// Reads each cached key from the current database over a single connection, one SELECT per
        /// key.
        /// </summary>
        private static void GetCachedSettings()
        {
            using (var connection = Database.CreateConnection())
            {
                connection.Open();

                // Walks a copied list of keys, because values are assigned into the same
                // dictionary inside the loop.
                foreach (var key in _cachedSettings.ToList().Select(e => e.Key))
                {
                    string query = "SELECT Value FROM Settings WHERE Name = @Name";
                    using (var command = Database.CreateCommand(query, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter<string>("Name", SqlDbType.NVarChar, 1000, key));

                        // ExecuteScalar yields null when no row matches. That leaves the cached
                        // value null, which the thumbprint check in RestorePrepare rejects.
                        string value = (string)command.ExecuteScalar();
                        _cachedSettings[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Writes each cached value back with one UPDATE per key. Every key is tried even after a
        /// failure, and the result is true only if each update changed exactly one row.
        /// </summary>
        private static bool ApplyCachedSettings()
        {
            var result = true;
            
            using (var connection = Database.CreateConnection())
            {
                connection.Open();

                foreach (var row in _cachedSettings)
                {
                    string command = "UPDATE Settings SET Value = @Value WHERE Name = @Name";
                    using (var cmd = Database.CreateCommand(command, connection))
                    {
                        cmd.Parameters.Add(Database.CreateParameter<string>("Value", SqlDbType.NVarChar, 1000, row.Value));
                        cmd.Parameters.Add(Database.CreateParameter<string>("Name", SqlDbType.NVarChar, 1000, row.Key));

                        // Zero affected rows, such as when the restored database has no row with
                        // that name, counts as a failure.
                        bool tempResult = cmd.ExecuteNonQuery() == 1;
                        log.DebugFormat("Settings [{0}] was applied with result [{1}]", row.Key, tempResult);

                        result = result && tempResult;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Puts the renamed original database back under the live file name.
        /// </summary>
        private static void RollbackDatabase(string oldFile)
        {
            try
            {
                // A null or missing path means there is nothing to roll back.
                if (oldFile == null || !File.Exists(oldFile))
                    return;

                log.Debug("Rollback database.");
                var file = Path.Combine(currentLocation, Database.DBFILENAME);
                // The restored file is deleted first because File.Move throws if the destination
                // already exists.
                if (File.Exists(file))
                    File.Delete(file);
                File.Move(oldFile, file);
            }
            catch (Exception ex)
            {
                log.Error("Rollback of database failed.", ex);
            }
        }

        /// <summary>
        /// Appends a counter starting at 0 until the name is free: "x.old" becomes "x.old0", then
        /// "x.old1", and so on.
        /// </summary>
        private static string FindNextAvailableFilename(string filename)
        {
            int counter = 0;
            string result;

            do
            {
                result = filename + counter++;
            } while (File.Exists(result));

            return result;
        }

        /// <summary>
        /// Serializable so BinaryFormatter can store the whole object graph of DTO lists inside the
        /// archive.
        /// </summary>
        [Serializable]
        private class RecoveryMetadata
        {
            /// <summary>
            /// Static, so it is not part of the serialized data. It lists the setting names
            /// RestoreMetadata skips: the five cached keys plus General_ClientCertThumbprint.
            /// </summary>
            [NonSerialized]
            private static string[] ignoredSettings = new string[]
            {
                "General_CertificateThumbprint",
                "General_ClientCertThumbprint",
                "CW_ServerHost",
                "CW_MobileGatewayHost",
                "CentralServer_OTIProxyCSLAHost",
                "CentralServer_TcpServerIpAddress",
            };

            public List<UnattendedCertificateDTO> UnattendedCertificates { get; set; }
            public List<SyncSourceCredentialDTO> SyncCredentials { get; set; }
            public List<SettingDTO> Settings { get; set; }

            /// <summary>
            /// Starts with empty lists so CreateMetadata can add to them. BinaryFormatter does not
            /// call constructors, so deserialized lists come from the stream.
            /// </summary>
            private RecoveryMetadata()
            {
                this.UnattendedCertificates = new List<UnattendedCertificateDTO>();
                this.SyncCredentials = new List<SyncSourceCredentialDTO>();
                this.Settings = new List<SettingDTO>();
            }

            /// <summary>
            /// Copies certificates, sync source credentials and all settings into plain DTOs, so
            /// only these fields are serialized.
            /// </summary>
            public static RecoveryMetadata CreateMetadata()
            {
                log.Debug("Creating metadata object.");

                var metadata = new RecoveryMetadata();

                log.Debug("Processing unattended certificates.");
                foreach (var certificate in UnattendedCertificateList.GetUnattendedCertificates())
                {
                    var temp = new UnattendedCertificateDTO()
                    {
                        ID = certificate.ID,
                        CertificateBytes = certificate.CertificateBytes
                    };
                    metadata.UnattendedCertificates.Add(temp);
                }
                log.DebugFormat("Complete. Added {0} certificates.", metadata.UnattendedCertificates.Count);

                log.Debug("Processing sync source credentials.");
                foreach (var creds in SyncSourceList.GetSyncSources())
                {
                    var temp = new SyncSourceCredentialDTO()
                    {
                        ID = creds.ID,
                        Username = creds.UserName
                    };
                    // The password is fetched separately by ID and turned into a plain string so
                    // it can be serialized with the rest.
                    temp.Password = StringHelpers.ConvertToUnsecureString(SyncSource.GetPasswordByID(temp.ID));
                    metadata.SyncCredentials.Add(temp);
                }
                log.DebugFormat("Complete. Added credentials for {0} sync sources.", metadata.SyncCredentials.Count);

                log.Debug("Processing settings.");
                foreach (var setting in SettingList.GetSettingsList())
                {
                    var temp = new SettingDTO()
                    {
                        Name = setting.Name,
                        Value = setting.Value
                    };
                    metadata.Settings.Add(temp);
                }
                log.DebugFormat("Complete. Added {0} settings.", metadata.Settings.Count);

                return metadata;
            }

            /// <summary>
            /// Writes every stored item back through the business objects into whichever database
            /// is current at the time.
            /// </summary>
            public void RestoreMetadata()
            {
                log.Debug("Restoring metadata content.");

                log.Debug("Restoring unattended certificates.");
                foreach (var certificate in this.UnattendedCertificates)
                {
                    log.DebugFormat("Restoring unattended certificate with ID: '{0}'.", certificate.ID);

                    UnattendedCertificate copy;
                    try
                    {
                        // Remove DPAPI protecion for certificate(read), so it can be restored in its raw state.
                        // Decrypt certificate stored on disc and save it encrypted with DPAPI again.
                        UnattendedCertificate.ProtectedByDPAPI = false;
                        copy = UnattendedCertificate.GeUnattendedCertificatetByID(certificate.ID, true);
                        // Turned back on before Save so the bytes are stored protected again. The
                        // finally block repeats this so an exception in the lookup or Save cannot
                        // leave the static flag off.
                        UnattendedCertificate.ProtectedByDPAPI = true;
                        // Replaces the loaded bytes with the ones from the backup.
                        copy.CertificateBytes = certificate.CertificateBytes;
                        copy.Save();
                    }
                    finally
                    {
                        UnattendedCertificate.ProtectedByDPAPI = true;
                    }
                }
                log.DebugFormat("Complete. Restored {0} certificates.", this.UnattendedCertificates.Count);

                log.Debug("Restoring sync source credentials.");
                foreach (var credential in this.SyncCredentials)
                {
                    log.DebugFormat("Restoring credentials for sync source with ID: '{0}'.", credential.ID);

                    // Each credential is matched to a sync source by ID in the restored database,
                    // then its user name and password are overwritten.
                    var tmp = SyncSource.GetSourceByID(credential.ID);
                    tmp.UserName = credential.Username;

                    tmp.Password = credential.Password;

                    tmp.Save();
                }
                log.DebugFormat("Complete. Restored credentials for {0} sync sources.", this.SyncCredentials.Count);

                log.Debug("Restoring settings.");
                foreach (var setting in this.Settings)
                {
                    // Skipping these keeps the values written by ApplyCachedSettings during
                    // RestorePrepare.
                    if (!ignoredSettings.Contains(setting.Name))
                    {
                        log.DebugFormat("Restoring setting: '{0}'.", setting.Name);

                        Setting temp = TelneLor.Server.BusinessObjects.Setting.GetSetting(setting.Name);
                        temp.Value = setting.Value;
                        temp.Save();
                    }
                }
                // The logged count is the stored setting count minus the six ignored names: 40
                // stored settings would log 34.
                log.DebugFormat("Complete. Restored {0} settings.", this.Settings.Count - ignoredSettings.Length);
            }

            /// <summary>
            /// Serializes into a memory stream and returns a copy of its bytes for the archive
            /// entry.
            /// </summary>
            public static byte[] SerializeToBinary(RecoveryMetadata item)
            {
                using (var ms = new MemoryStream())
                {
                    var bf = new BinaryFormatter();

                    bf.Serialize(ms, item);
                    return ms.ToArray();
                }
            }

            public static RecoveryMetadata DeserializeFromBinary(byte[] data)
            {
                using (var ms = new MemoryStream(data))
                {
                    var bf = new BinaryFormatter();
                    // The binder is attached before Deserialize so that every type named in the
                    // stream is checked.
                    bf.Binder = new RecoveryMetadataBinder();

                    var result = bf.Deserialize(ms);
                    return (RecoveryMetadata)result;
                }
            }
        }

        [Serializable]
        private class UnattendedCertificateDTO
        {
            public Guid ID { get; set; }
            public byte[] CertificateBytes { get; set; }
        }

        [Serializable]
        private class SyncSourceCredentialDTO
        {
            public Guid ID { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
        }

        [Serializable]
        private class SettingDTO
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Allows only the metadata types to be read from a backup archive.
        /// </summary>
        private sealed class RecoveryMetadataBinder : SerializationBinder
        {
            /// <summary>
            /// Types that can appear in a metadata graph: the root class, the DTOs, List&lt;T&gt;
            /// of each and the arrays that back them, and Guid for the IDs.
            /// </summary>
            private static readonly Type[] allowedTypes = new Type[]
            {
                typeof(RecoveryMetadata),
                typeof(UnattendedCertificateDTO),
                typeof(SyncSourceCredentialDTO),
                typeof(SettingDTO),
                typeof(UnattendedCertificateDTO[]),
                typeof(SyncSourceCredentialDTO[]),
                typeof(SettingDTO[]),
                typeof(List<UnattendedCertificateDTO>),
                typeof(List<SyncSourceCredentialDTO>),
                typeof(List<SettingDTO>),
                typeof(Guid)
            };

            /// <summary>
            /// Allows a type only if its simple assembly name and its version-free type name match
            /// an entry in allowedTypes; any other type throws.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // AssemblyName parses the full display name down to the simple name, dropping
                // version, culture and key.
                string assembly = new AssemblyName(assemblyName).Name;
                // Generic type names embed assembly-qualified argument names, so those details are
                // stripped too before comparing.
                string name = StripAssemblyDetails(typeName);

                if (!allowedTypes.Any(t => t.Assembly.GetName().Name == assembly && StripAssemblyDetails(t.FullName) == name))
                    throw new SerializationException(string.Format("Type '{0}' is not allowed in backup metadata.", typeName));

                // Returning null leaves the formatter to load the type named in the stream, which
                // has just passed the check.
                return null;
            }

            private static string StripAssemblyDetails(string typeName)
            {
                return Regex.Replace(typeName, @", (Version|Culture|PublicKeyToken)=[^,\]]+", string.Empty);
            }
        }
    }
}
