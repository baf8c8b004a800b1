/*
 * Reads and writes user rows in the CentralServer_LicensedUsers table through parameterized SQL
 * built by the Database helper. Most methods open their own connection, run one command and close
 * it on return; Delete and Insert instead join a transaction the caller owns. Reads hand the open
 * reader to a caller-supplied callback, so all row reading happens inside the call. Soft deletion
 * is the common thread: MarkAsDeleted sets MarkedAsDeleted, and most fetches treat 0 or NULL in
 * that column as a live row. Sync sources are kept in one text column as a list of
 * semicolon-terminated GUID strings, which AddSyncSource, RemoveSyncSource and FetchBySyncSourceID
 * all rely on.
 */
using System;
using System.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public class LicensedUserDAL : ILicensedUserDAL
    {
        /// <summary>
        /// Declared size of the Hash VarBinary parameter in ChangePassword and Insert.
        /// </summary>
        private const int HashSize = 20;
        /// <summary>
        /// Declared size of the Salt VarBinary parameter in ChangePassword and Insert.
        /// </summary>
        private const int SaltSize = 16;

        private readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Only some queries use this constant; others spell the table name literally, so a rename
        /// has to change both.
        /// </summary>
        private const string TableName = "CentralServer_LicensedUsers";

        /// <summary>
        /// The reader is passed to the callback without being advanced, so the callback must call
        /// Read itself. The reader and connection are disposed as soon as the callback returns, so
        /// it has to read every value it needs before returning. Rows whose MarkedAsDeleted is 1
        /// are never returned.
        /// </summary>
        public void GetByLoginName(string loginName, Action<IDataReader> consumeResults)
        {
            using (var conn = Database.CreateConnection())
            {
                conn.Open();

                // The select list is fixed, so a consumer reading by ordinal depends on this
                // column order.
                const string queryText = @"SELECT LoginName, Enabled, Hash, Salt, ID, LicenseType, RequiredPasswordChange
                                               FROM " + TableName + @" WHERE (LoginName = @LoginName) AND ((MarkedAsDeleted = 0) OR (MarkedAsDeleted IS NULL))";

                _log.DebugFormat("SQL query: {0}", queryText);

                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    var parameter = Database.CreateParameter("LoginName", SqlDbType.NVarChar, 128);
                    parameter.Value = loginName;
                
                    cmd.Parameters.Add(parameter);
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    using (var reader = cmd.ExecuteReader())
                    {
                        consumeResults(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Sets a new hash and salt, stamps HashLastChanged with the current UTC time and clears
        /// RequiredPasswordChange. The row is matched by ID alone. Returns true when at least one
        /// row was updated, so an unknown ID gives false rather than an exception.
        /// </summary>
        public bool ChangePassword(Guid userId, string loginName, byte[] hash, byte[] salt)
        {
            using (var conn = Database.CreateConnection())
            {
                conn.Open();

                var queryText = String.Format(@"UPDATE {0} SET Hash=@Hash 
                                                                    , Salt=@Salt 
                                                                    , HashLastChanged=@HashLastChanged 
                                                                    , RequiredPasswordChange=@RequiredPasswordChange 
                                                       WHERE ID = @ID", TableName);
	            
                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                    cmd.Parameters.Add(Database.CreateParameter("HashLastChanged", SqlDbType.DateTime, DateTime.UtcNow));
                    cmd.Parameters.Add(Database.CreateParameter("RequiredPasswordChange", SqlDbType.Bit, 1, false));
                    // The parameters are logged at this point, before Hash and Salt are added, so
                    // their bytes never appear in the debug log.
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    cmd.Parameters.Add(Database.CreateParameter("Hash", SqlDbType.VarBinary, HashSize, hash));
                    cmd.Parameters.Add(Database.CreateParameter("Salt", SqlDbType.VarBinary, SaltSize, salt));
                    
                    var result = cmd.ExecuteNonQuery();
                    return result > 0;
                    
                }
            }
        }

        /// <summary>
        /// Returns every column of the matching live row through the callback, which must call Read
        /// itself; a missing or soft-deleted user leaves the reader empty.
        /// </summary>
        public void FetchByUserId(Guid userId, Action<IDataReader> consumeResults)
        {
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                const string queryText = @"SELECT * FROM CentralServer_LicensedUsers WHERE " +
                                         @" (ID = @ID) AND ((MarkedAsDeleted = 0) OR (MarkedAsDeleted IS NULL))";

                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    var parameter = Database.CreateParameter("ID", SqlDbType.UniqueIdentifier);
                    parameter.Value = userId;

                    cmd.Parameters.Add(parameter);
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    var reader = cmd.ExecuteReader();
                    consumeResults(reader);
                }
            }
        }

        /// <summary>
        /// Same pattern as FetchByUserId, but it matches on the SID text column, declared as up to
        /// 256 characters.
        /// </summary>
        public void FetchByUserSID(string sid, Action<IDataReader> consumeResults)
        {
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                const string queryText = @"SELECT * FROM CentralServer_LicensedUsers WHERE " +
                                         @"(SID = @SID) AND ((MarkedAsDeleted = 0) OR (MarkedAsDeleted IS NULL))";

                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    var parameter = Database.CreateParameter("SID", SqlDbType.NVarChar, 256);
                    parameter.Value = sid;

                    cmd.Parameters.Add(parameter);
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    var reader = cmd.ExecuteReader();
                    consumeResults(reader);
                }
            }
        }


        /// <summary>
        /// Unlike the other reads, this one advances the reader itself and calls the callback once
        /// per row, so the callback must not call Read.
        /// </summary>
        public void FetchBySyncSourceID(Guid syncSourceId, Action<Csla.Data.SafeDataReader> consumeResults)
        {
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                // The column holds entries such as "A;B;", so the pattern '%' + id + ';%' matches
                // the GUID anywhere in the list. For example, with id B it becomes '%B;%', which
                // finds B whether it is the first or a later entry.
                var queryText = string.Format(@"SELECT * FROM {0} WHERE ((MarkedAsDeleted = 0) OR (MarkedAsDeleted IS NULL)) AND (SyncSource_ID LIKE '%' + @SyncSource_ID + ';%')", TableName);
                _log.DebugFormat("SQL query: {0}", queryText);
               
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    // Guid.ToString gives the same lowercase hyphenated form that AddSyncSource
                    // stores, so the LIKE pattern matches that text.
                    cmd.Parameters.Add(Database.CreateParameter("SyncSource_ID", SqlDbType.NVarChar, syncSourceId.ToString()));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    var reader = cmd.ExecuteReader();
                    using (var safeReader = new Csla.Data.SafeDataReader(reader))
                    {
                        while (safeReader.Read())
                        {
                            consumeResults(safeReader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The criteria value chooses the WHERE clause, and the callback is called once per row in
        /// the same way as FetchBySyncSourceID.
        /// </summary>
        public void FetchByFilter(int markAsDeleteCriteria, Action<Csla.Data.SafeDataReader> consumeResults)
        {
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                var queryText = @"SELECT * FROM CentralServer_LicensedUsers";

                switch (markAsDeleteCriteria)
                {
                    // 0 returns live rows, meaning MarkedAsDeleted is 0 or NULL.
                    case 0:
                        queryText += @" WHERE (MarkedAsDeleted = 0) OR (MarkedAsDeleted IS NULL)";
                        break;
                    // 1 returns only soft-deleted rows.
                    case 1:
                        queryText += @" WHERE MarkedAsDeleted = 1";
                        break;
                    // 2 leaves out the WHERE clause, so every row is returned, deleted or not.
                    case 2:
                        break;
                    // Any other value throws before a command is created. The exception's
                    // parameter name is "filter", not the argument's real name.
                    default:
                        throw new ArgumentOutOfRangeException("filter", "Filter should be in range 0-2.");
                }

                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    var reader = cmd.ExecuteReader();
                    using (var safeReader = new Csla.Data.SafeDataReader(reader))
                    {
                        while (safeReader.Read())
                        {
                            consumeResults(safeReader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the LicenseType column for the ID. This query has no MarkedAsDeleted condition,
        /// so soft-deleted users are answered too.
        /// </summary>
        public int GetLicenseForUser(Guid id)
        {
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                const string queryText = @"SELECT LicenseType FROM CentralServer_LicensedUsers WHERE ID = @ID";

                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    var parameter = Database.CreateParameter("ID", SqlDbType.UniqueIdentifier);
                    parameter.Value = id;

                    cmd.Parameters.Add(parameter);
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    // The cast expects LicenseType to come back as a boxed int.
                    var result = (int)cmd.ExecuteScalar();
                    return result;
                }
            }
        }

        /// <summary>
        /// Turns the Enabled bit on or off and refreshes LastModified to the current UTC time.
        /// Returns the number of rows changed, which is 0 for an unknown ID.
        /// </summary>
        public int EnableUser(Guid userId, bool enable)
        {
            var result = 0;
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                const string queryText = @"UPDATE CentralServer_LicensedUsers SET Enabled=@Enabled, LastModified=@LastModified WHERE ID = @ID";

                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                    cmd.Parameters.Add(Database.CreateParameter("Enabled", SqlDbType.Bit, 1, enable ? 1 : 0));
                    cmd.Parameters.Add(Database.CreateParameter("LastModified", SqlDbType.DateTime, DateTime.UtcNow));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    result = cmd.ExecuteNonQuery();
                }
            }
            _log.DebugFormat("SQL result: {0}", result);
            return result;
        }

        /// <summary>
        /// Overwrites the editable profile columns of one row and returns the affected row count.
        /// Hash, Salt, Enabled, SID and SyncSource_ID are left as they are. Unlike EnableUser,
        /// LastModified is taken from the caller rather than the clock.
        /// </summary>
        public int UpdateUser(Guid userId, string loginName, string fullName, DateTime lastModified, bool admin, int licenseType, string description, bool requiredPasswordChange, bool markedAsDeleted, DateTime? markedAsDeletedDate)
        {
            var result = 0;
            using (var conn = Database.CreateConnection())
            {
                conn.Open();

                var queryText = String.Format(@"UPDATE {0} SET LoginName=@LoginName 
                                                            , DisplayName=@DisplayName 
                                                            , LastModified=@LastModified 
                                                            , IsAdmin=@IsAdmin 
                                                            , LicenseType=@LicenseType
                                                            , Description=@Description 
                                                            , RequiredPasswordChange=@RequiredPasswordChange 
                                                            , MarkedAsDeleted=@MarkedAsDeleted 
                                                            , MarkedAsDeletedDate=@MarkedAsDeletedDate 
                                                WHERE ID = @ID", TableName);
	            
                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                    cmd.Parameters.Add(Database.CreateParameter("LoginName", SqlDbType.NVarChar, 128, loginName));
                    cmd.Parameters.Add(Database.CreateParameter("DisplayName", SqlDbType.NVarChar, 128, fullName));
                    cmd.Parameters.Add(Database.CreateParameter("LastModified", SqlDbType.DateTime, lastModified));
                    cmd.Parameters.Add(Database.CreateParameter("IsAdmin", SqlDbType.Bit, 1, admin ? 1 : 0));
                    cmd.Parameters.Add(Database.CreateParameter("LicenseType", SqlDbType.Int, 4, licenseType));
                    cmd.Parameters.Add(Database.CreateParameter("Description", SqlDbType.NVarChar, 256, description));
                    cmd.Parameters.Add(Database.CreateParameter("RequiredPasswordChange", SqlDbType.Bit, 1, requiredPasswordChange));
                    cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeleted", SqlDbType.Bit, 1, markedAsDeleted));
                    // The date is a nullable value, so a live user can be written with no deletion
                    // date.
                    cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeletedDate", SqlDbType.DateTime, markedAsDeletedDate));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    result = cmd.ExecuteNonQuery();
                    
                    _log.DebugFormat("SQL result: {0}", result);
                }
            }
            return result;
        }

        /// <summary>
        /// Removes the row outright, unlike the soft delete in MarkAsDeleted. The command runs on
        /// the caller's transaction and its connection, so the caller commits or rolls back and
        /// disposes them. Returns true if a row was removed.
        /// </summary>
        public bool Delete(Guid userId, IDbTransaction transaction)
        {
            var result = false;
            const string queryText = @"DELETE FROM CentralServer_LicensedUsers WHERE ID = @ID";
            _log.DebugFormat("SQL query: {0}", queryText);
            using (var cmd = Database.CreateCommand(queryText, transaction.Connection))
            {
                cmd.Transaction = transaction;
                cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                var rowsAffected = cmd.ExecuteNonQuery();
                _log.DebugFormat("SQL result: {0}", rowsAffected);
                result = rowsAffected != 0;
            }
            return result;
        }

        /// <summary>
        /// Soft delete: the row stays in the table, but it is disabled, its sync-source list is set
        /// to NULL, and it is flagged with a UTC deletion time. Because of the flag, the live-row
        /// filters elsewhere in this class no longer return it. Returns true when a row matched the
        /// ID.
        /// </summary>
        public bool MarkAsDeleted(Guid userId)
        {
            var result = false;
            var queryText = String.Format(@"UPDATE {0} SET SyncSource_ID=@SyncSource_ID 
                                                            , Enabled=@Enabled 
                                                            , LastModified=@LastModified 
                                                            , MarkedAsDeleted=@MarkedAsDeleted 
                                                            , MarkedAsDeletedDate=@MarkedAsDeletedDate
                                                WHERE ID = @ID", TableName);
	            
            _log.DebugFormat("SQL query: {0}", queryText);
            using (var conn = Database.CreateConnection())
            {
                conn.Open();

                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                    cmd.Parameters.Add(Database.CreateParameter("Enabled", SqlDbType.Bit, 1, false));
                    // A typed null Guid is passed so that the sync-source list is written as NULL.
                    cmd.Parameters.Add(Database.CreateParameter("SyncSource_ID", SqlDbType.UniqueIdentifier, (Guid?)null));
                    cmd.Parameters.Add(Database.CreateParameter("LastModified", SqlDbType.DateTime, DateTime.UtcNow));
                    cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeleted", SqlDbType.Bit, 1, true));
                    cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeletedDate", SqlDbType.DateTime, DateTime.UtcNow));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    var rowsAffected = cmd.ExecuteNonQuery();
                    
                    _log.DebugFormat("SQL result: {0}", rowsAffected);
                    result = rowsAffected != 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Appends the GUID and a semicolon to the list and returns the affected row count.
        /// COALESCE turns a NULL list into an empty string first, so starting from NULL, adding A
        /// and then B gives "A;" and then "A;B;". Nothing prevents the same GUID from being
        /// appended twice.
        /// </summary>
        public int AddSyncSource(Guid userId, Guid syncSourceId)
        {
            var result = 0;

            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                const string queryText = @"UPDATE CentralServer_LicensedUsers SET SyncSource_ID=COALESCE(SyncSource_ID,'')+@SyncSource_ID+';' WHERE ID=@ID";

                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                    cmd.Parameters.Add(Database.CreateParameter("SyncSource_ID", SqlDbType.NVarChar, syncSourceId.ToString()));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    result = cmd.ExecuteNonQuery();
                    
                }
            }
            _log.DebugFormat("SQL result: {0}", result);
            return result;
        }

        public bool RemoveSyncSource(Guid userId, Guid syncSourceId)
        {
            var result = 0;

            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                // REPLACE removes every "id;" occurrence from the list. For example, removing A
                // from "A;B;" leaves "B;".
                const string queryText = @"UPDATE CentralServer_LicensedUsers SET SyncSource_ID=REPLACE(SyncSource_ID,@SyncSource_ID+';','') WHERE ID=@ID";

                _log.DebugFormat("SQL query: {0}", queryText);
                using (var cmd = Database.CreateCommand(queryText, conn))
                {
                    cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                    cmd.Parameters.Add(Database.CreateParameter("SyncSource_ID", SqlDbType.NVarChar, syncSourceId.ToString()));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    // This row count is overwritten below; only the length query decides the
                    // return value.
                    result = cmd.ExecuteNonQuery();
                    _log.DebugFormat("SQL result: {0}", result);
                }

                // COALESCE maps a NULL list to length 0, so a row whose list was NULL or has just
                // been emptied both count as having no sources left.
                const string querySyncIdListLength = @"SELECT COALESCE(LEN(SyncSource_ID),0) FROM CentralServer_LicensedUsers WHERE ID=@ID";

                _log.DebugFormat("SQL query: {0}", querySyncIdListLength);
                using (var cmd = Database.CreateCommand(querySyncIdListLength, conn))
                {
                    cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                    // A length of 0 means the user is no longer linked to any sync source.
                    result = (int)cmd.ExecuteScalar();
                    _log.DebugFormat("SQL result: {0}", result);
                }
            }
            return result == 0;
        }

        /// <summary>
        /// Adds a new live user row inside the caller's transaction, with MarkedAsDeleted always
        /// written as false. Returns true when the insert affected a row. The caller owns the
        /// transaction's commit and the connection.
        /// </summary>
        public bool Insert(Guid userId,
                            string loginName,
                            string fullName,
                            DateTime creationDateUTC,
                            DateTime lastModifiedUTC,
                            DateTime hashLastChangedUTC,
                            bool isAdmin,
                            int licenseType,
                            bool enabled,
                            string description,
                            bool requiredPasswordChange,
                            byte[] hash,
                            byte[] salt,
                            string sid,
                            string syncSourceIDs,
                            IDbTransaction transaction)
        {
            var result = false;
            var queryText = String.Format(@"INSERT INTO {0} (ID, LoginName, DisplayName, CreationDate, LastModified, HashLastChanged, IsAdmin, LicenseType, Enabled, Description, Hash, Salt, RequiredPasswordChange, SID, SyncSource_ID, MarkedAsDeleted) 
                                           VALUES (@ID, @LoginName, @DisplayName, @CreationDate, @LastModified, @HashLastChanged, @IsAdmin, @LicenseType, @Enabled, @Description, @Hash, @Salt, @RequiredPasswordChange, @SID, @SyncSource_ID, @MarkedAsDeleted)", TableName);

            _log.DebugFormat("SQL query: {0}", queryText);
            using (var cmd = Database.CreateCommand(queryText, transaction.Connection))
            {
                cmd.Transaction = transaction;

                cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, userId));
                cmd.Parameters.Add(Database.CreateParameter("LoginName", SqlDbType.NVarChar, 128, loginName));
                cmd.Parameters.Add(Database.CreateParameter("DisplayName", SqlDbType.NVarChar, 128, fullName));
                cmd.Parameters.Add(Database.CreateParameter("CreationDate", SqlDbType.DateTime, creationDateUTC));
                cmd.Parameters.Add(Database.CreateParameter("LastModified", SqlDbType.DateTime, lastModifiedUTC));
                cmd.Parameters.Add(Database.CreateParameter("HashLastChanged", SqlDbType.DateTime, hashLastChangedUTC));
                cmd.Parameters.Add(Database.CreateParameter("IsAdmin", SqlDbType.Bit, 1, isAdmin ? 1 : 0));
                cmd.Parameters.Add(Database.CreateParameter("LicenseType", SqlDbType.Int, 4, licenseType));
                cmd.Parameters.Add(Database.CreateParameter("Enabled", SqlDbType.Bit, 1, enabled ? 1 : 0));
                cmd.Parameters.Add(Database.CreateParameter("Description", SqlDbType.NVarChar, 256, description));
                cmd.Parameters.Add(Database.CreateParameter("RequiredPasswordChange", SqlDbType.Bit, 1, requiredPasswordChange));
                cmd.Parameters.Add(Database.CreateParameter("SID", SqlDbType.NVarChar, 256, sid));
                // The caller's list is passed through StringHelpers.TrancateCharSeparatedString
                // with a limit of 4000 and ';' as separator, matching the 4000-character parameter
                // size.
                cmd.Parameters.Add(Database.CreateParameter("SyncSource_ID", SqlDbType.NVarChar, 4000, StringHelpers.TrancateCharSeparatedString(syncSourceIDs, 4000, ';')));
                cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeleted", SqlDbType.Bit, 1, false));
                // As in ChangePassword, the log is written before Hash and Salt are added, so the
                // credential bytes stay out of it.
                _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                cmd.Parameters.Add(Database.CreateParameter("Hash", SqlDbType.VarBinary, HashSize, hash));
                cmd.Parameters.Add(Database.CreateParameter("Salt", SqlDbType.VarBinary, SaltSize, salt));
                
                var rowsAffected = cmd.ExecuteNonQuery();
                _log.DebugFormat("SQL result: {0}", rowsAffected);
                result = rowsAffected != 0;
            }
            return result;
        }
    }
}
