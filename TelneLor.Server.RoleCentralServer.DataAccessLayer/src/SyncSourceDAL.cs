/*
 * Reads and writes sync source rows in CentralServer_SyncSources. A row holds connection settings
 * (host, port, secure layer, binary user name and password, timeout, base DN), schedule fields, an
 * Action bit mask and the outcome of the last sync. Each method opens its own connection, runs one
 * parameterized command, logs SQL, parameters and result at debug level, and returns an
 * affected-row count or a success flag; reads pass each row to a caller callback through a
 * SafeDataReader. Create, Update, Delete, GetByID and GetAllSources send failures through
 * WrapException, which logs them and throws an ApplicationException. AddAction, RemoveAction,
 * SetNextSync and SetLastSyncStatus have no catch, so their exceptions reach the caller unwrapped
 * and unlogged.
 */
using TelneLor.Server.Common.EventLogger;
using Csla.Data;
using System;
using System.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public class SyncSourceDAL : ISyncSourceDAL
    {
        /// <summary>
        /// One logger per instance; every method writes its SQL, parameters and result through it
        /// at debug level.
        /// </summary>
        private readonly ISWLogger _log = new SWLogger();

        #region ISyncSourceDAL implementation
        /// <summary>
        /// Used only by Update, Create and GetByID. AddAction, RemoveAction, SetNextSync,
        /// SetLastSyncStatus, GetAllSources and Delete spell CentralServer_SyncSources literally,
        /// so renaming the table means editing those strings too.
        /// </summary>
        private const string TableName = "CentralServer_SyncSources";

        /// <summary>
        /// Sets the given bits in the row's Action mask with a bitwise OR inside the UPDATE, so
        /// reading and writing the mask happen in one statement rather than in C#. Example: stored
        /// Action 1 and action 4 give 1 | 4 = 5; calling again with 4 leaves 5, so repeats are
        /// harmless. Returns the affected-row count, 0 if no source has this ID.
        /// </summary>
        public int AddAction(Guid sourceId, int action)
        {
            var numRowsAffected = 0;

            using (var connection = Database.CreateConnection())
            {
                connection.Open();
                const string sql = @"UPDATE CentralServer_SyncSources SET Action=(Action | @Action) WHERE ID = @ID";
                _log.DebugFormat("SQL query: {0}", sql);
                using (var command = Database.CreateCommand(sql, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, sourceId));
                    command.Parameters.Add(Database.CreateParameter("Action", SqlDbType.Int, 4, action));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    numRowsAffected = command.ExecuteNonQuery();
                }
            }
            _log.DebugFormat("SQL result: {0}", numRowsAffected);
            return numRowsAffected;
        }

        public int RemoveAction(Guid sourceId, int action)
        {
            var numRowsAffected = 0;

            using (var connection = Database.CreateConnection())
            {
                connection.Open();
                const string sql = @"UPDATE CentralServer_SyncSources SET Action=(Action - (Action & @Action)) WHERE ID = @ID";
                _log.DebugFormat("SQL query: {0}", sql);
                using (var command = Database.CreateCommand(sql, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, sourceId));
                    command.Parameters.Add(Database.CreateParameter("Action", SqlDbType.Int, 4, action));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    numRowsAffected = command.ExecuteNonQuery();
                }
            }
            _log.DebugFormat("SQL result: {0}", numRowsAffected);
            return numRowsAffected;
        }

        /// <summary>
        /// Overwrites only NextSync for this source, storing the DateTime exactly as passed;
        /// returns the affected-row count, 0 when the ID is unknown.
        /// </summary>
        public int SetNextSync(Guid sourceId, DateTime nextSync)
        {
            var numRowsAffected = 0;

            using (var connection = Database.CreateConnection())
            {
                connection.Open();
                const string sql = @"UPDATE CentralServer_SyncSources SET NextSync=@NextSync WHERE ID = @ID";
                _log.DebugFormat("SQL query: {0}", sql);
                using (var command = Database.CreateCommand(sql, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, sourceId));
                    command.Parameters.Add(Database.CreateParameter("NextSync", SqlDbType.DateTime, nextSync));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    numRowsAffected = command.ExecuteNonQuery();
                }
            }
            _log.DebugFormat("SQL result: {0}", numRowsAffected);
            return numRowsAffected;
        }

        /// <summary>
        /// Records one sync outcome: the status code, the message (stored in the
        /// LastSyncStateMessage column) and LastSync. Returns the affected-row count, 0 when the ID
        /// is unknown.
        /// </summary>
        public int SetLastSyncStatus(Guid sourceId, int lastSyncStatusCode, string lastSyncStatusMessage)
        {
            var numRowsAffected = 0;
            using (var connection = Database.CreateConnection())
            {
                connection.Open();
                const string sql = @"UPDATE CentralServer_SyncSources SET LastSyncStatus=@LastSyncStatusCode, LastSyncStateMessage=@LastSyncStatusMessage,LastSync=@LastSync WHERE ID = @ID";
                _log.DebugFormat("SQL query: {0}", sql);
                using (var command = Database.CreateCommand(sql, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, sourceId));
                    command.Parameters.Add(Database.CreateParameter("LastSyncStatusCode", SqlDbType.Int, 4, lastSyncStatusCode));
                    command.Parameters.Add(Database.CreateParameter("LastSyncStatusMessage", SqlDbType.NVarChar, 1024, lastSyncStatusMessage));
                    // LastSync is taken from DateTime.UtcNow on the machine running this code at
                    // call time, not from the database clock, and is UTC whatever the caller's
                    // zone.
                    command.Parameters.Add(Database.CreateParameter("LastSync", SqlDbType.DateTime, DateTime.UtcNow));
                    _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    numRowsAffected = command.ExecuteNonQuery();
                }
            }
            _log.DebugFormat("SQL result: {0}", numRowsAffected);

            return numRowsAffected;
        }

        /// <summary>
        /// Calls consumeSingleEntityAction once per source row, with no filter and in database
        /// order; an empty table means no calls. The connection stays open for the whole loop, and
        /// a callback exception is wrapped like a database error.
        /// </summary>
        public void GetAllSources(Action<SafeDataReader> consumeSingleEntityAction)
        {
            try
            {
                using (var c = Database.CreateConnection())
                {
                    c.Open();
                    const string query = @"SELECT * FROM CentralServer_SyncSources";
                    _log.DebugFormat("SQL query: {0}", query);
                    using (var command = Database.CreateCommand(query, c))
                    {
                        using (var dataReader = command.ExecuteReader())
                        {
                            using (var safeDataReader = new SafeDataReader(dataReader))
                            {
                                while (safeDataReader.Read())
                                {
                                    consumeSingleEntityAction(safeDataReader);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                WrapException(e, string.Format("Error during SyncSourceDAL.GetAllSources(): "));
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Always throws. It logs messageFail plus the exception message and at most one inner
        /// message as an error and as an event-log warning under the SyncSourceDAL event ID. It
        /// then throws an ApplicationException carrying messageFail, with the result of
        /// Database.TransformException as its inner exception; callers' return statements are
        /// therefore reached only on success.
        /// </summary>
        private void WrapException(Exception exception, string messageFail)
        {
            var log = String.Format("{0} Exception: {1}", messageFail, exception.Message);
            if (exception.InnerException != null)
                log += String.Format(" Inner Exception: {0}", exception.InnerException.Message);
            _log.Error(log);
            EventLogger.Instance.LogWarning(log, EventLogger.EventId.SyncSourceDALException);
            exception = Database.TransformException(exception);

            throw new ApplicationException(messageFail, exception);
        }

        #endregion

        /// <summary>
        /// Deletes the source row by ID and returns the affected-row count, 0 when nothing matched;
        /// database errors throw instead of returning 0.
        /// </summary>
        public int Delete(Guid id)
        {
            var delRes = 0;

            try
            {
                const string sql = @"DELETE FROM CentralServer_SyncSources WHERE ID = @ID";
                _log.DebugFormat("SQL query: {0}", sql);
                using (var c = Database.CreateConnection())
                {
                    c.Open();

                    using (var command = Database.CreateCommand(sql, c))
                    {
                        command.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                        delRes = command.ExecuteNonQuery();
                        _log.DebugFormat("SQL result: {0}", delRes);
                    }
                }
            }
            catch (Exception e)
            {
                WrapException(e, string.Format("Error during SyncSourceDAL.Delete({0}): ", id));
            }
            return delRes;
        }

        /// <summary>
        /// Rewrites the editable columns of one source and returns the affected-row count. A null
        /// password leaves the stored Password as it is, while any non-null array, even an empty
        /// one, replaces it. UserName is always written. NextSync, LastSync, the last-status
        /// columns and Action are not touched here.
        /// </summary>
        public int Update(Guid id, string name, string hostname, int port, int secureLayer, byte[] username, byte[] password, int timeout, string baseDN, bool enable, int syncPeriod, int syncScheduleType, int syncDaysOfWeek, int syncTime)
        {

            var res = 0;

            try
            {
               
                // The SET list is built conditionally. The Password fragment here and the Password
                // parameter added below share the same null test and must stay in step: if the SQL
                // names @Password without a matching parameter, the command fails.
                var query = string.Format(@"UPDATE [{0}] 
                                               SET  Name=@Name,
                                                    Hostname=@Hostname,
                                                    Port=@Port,
                                                    SecureLayer=@SecureLayer,
                                                    UserName=@UserName," + (password == null ? string.Empty : "Password=@Password,") + @"TimeOut=@TimeOut,
                                                    BaseDN=@BaseDN,
                                                    Enabled=@Enabled,
                                                    SyncPeriod=@SyncPeriod,
                                                    SyncScheduleType=@SyncScheduleType,
                                                    SyncDaysOfWeek = @SyncDaysOfWeek,
                                                    SyncTime = @SyncTime
                                               WHERE ID=@ID",
                    TableName);

                _log.DebugFormat("SQL query: {0}", query);
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();

                    using (var dbCommand = Database.CreateCommand(query, connection))
                    {
                        dbCommand.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        dbCommand.Parameters.Add(Database.CreateParameter("Name", SqlDbType.NVarChar, 200, name));
                        dbCommand.Parameters.Add(Database.CreateParameter("HostName", SqlDbType.NVarChar, 256, hostname));
                        dbCommand.Parameters.Add(Database.CreateParameter("Port", SqlDbType.Int, 4, port));
                        dbCommand.Parameters.Add(Database.CreateParameter("SecureLayer", SqlDbType.Int, 4, secureLayer));
                        dbCommand.Parameters.Add(Database.CreateParameter("UserName", SqlDbType.VarBinary, 1024, username));
                        if (password != null)
                        {
                            dbCommand.Parameters.Add(Database.CreateParameter("Password", SqlDbType.VarBinary, 1024, password));
                        }
                        dbCommand.Parameters.Add(Database.CreateParameter("TimeOut", SqlDbType.Int, 4, timeout));
                        // The only method in this class that writes Enabled from an argument;
                        // Create always inserts sources as enabled.
                        dbCommand.Parameters.Add(Database.CreateParameter("Enabled", SqlDbType.Bit, 1, enable));
                        dbCommand.Parameters.Add(Database.CreateParameter("BaseDN", SqlDbType.NVarChar, 256, baseDN));
                        dbCommand.Parameters.Add(Database.CreateParameter("SyncPeriod", SqlDbType.Int, 4, syncPeriod));
                        dbCommand.Parameters.Add(Database.CreateParameter("SyncScheduleType", SqlDbType.Int, 4, syncScheduleType));
                        dbCommand.Parameters.Add(Database.CreateParameter("SyncDaysOfWeek", SqlDbType.Int, 4, syncDaysOfWeek));
                        dbCommand.Parameters.Add(Database.CreateParameter("SyncTime", SqlDbType.Int, 4, syncTime));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(dbCommand.Parameters));
                        res = dbCommand.ExecuteNonQuery();
                        _log.DebugFormat("SQL result: {0}", res);
                    }
                }
            }
            catch (Exception e)
            {
                var messageFail = string.Format("Error during SyncSourceDAL.Create({0}).", id);
                WrapException(e, messageFail);
            }
            return res;
        }

        /// <summary>
        /// Inserts a new source and returns true when a row was inserted; database errors throw
        /// through WrapException rather than returning false. Some columns are fixed rather than
        /// taken from arguments: Enabled is always true, LastSync and LastSyncStateMessage are
        /// given null, and LastSyncStatus starts at 0. A new source therefore reads as enabled with
        /// no recorded sync until SetLastSyncStatus runs.
        /// </summary>
        public bool Create(Guid id, string name, string hostname, int port, int secureLayer, byte[] username, byte[] password, int timeout, string baseDN, DateTime nextsync, int syncScheduleType, int syncDaysOfWeek, int syncTime, int syncPeriod, int action)
        {
            var createSuccess = false;
            try
            {

                using (var c = Database.CreateConnection())
                {
                    c.Open();

                    var sqlInsert = string.Format(@"INSERT INTO {0} (ID, Name, HostName, Port, SecureLayer, UserName, Password, TimeOut, BaseDN, Enabled, NextSync, LastSync, SyncScheduleType, SyncDaysOfWeek, SyncTime, SyncPeriod, LastSyncStateMessage, LastSyncStatus, Action) 
                                   VALUES (@ID, @Name, @HostName, @Port, @SecureLayer, @UserName, @Password, @TimeOut, @BaseDN, @Enabled, @NextSync, @LastSync, @SyncScheduleType, @SyncDaysOfWeek, @SyncTime, @SyncPeriod, @LastSyncStateMessage, @LastSyncStatus, @Action)", TableName);

                    _log.DebugFormat("SQL query: {0}", sqlInsert);
                    using (var command = Database.CreateCommand(sqlInsert, c))
                    {

                        command.Parameters.Add(Database.CreateParameter<Guid>("ID", SqlDbType.UniqueIdentifier, id));
                        command.Parameters.Add(Database.CreateParameter<string>("Name", SqlDbType.NVarChar, 200, name));
                        command.Parameters.Add(Database.CreateParameter<string>("HostName", SqlDbType.NVarChar, 256, hostname));
                        command.Parameters.Add(Database.CreateParameter<int>("Port", SqlDbType.Int, 4, port));
                        command.Parameters.Add(Database.CreateParameter<int>("SecureLayer", SqlDbType.Int, 4, secureLayer));
                        command.Parameters.Add(Database.CreateParameter<byte[]>("UserName", SqlDbType.VarBinary, 1024, username));
                        command.Parameters.Add(Database.CreateParameter<byte[]>("Password", SqlDbType.VarBinary, 1024, password));
                        command.Parameters.Add(Database.CreateParameter<int>("TimeOut", SqlDbType.Int, 4, timeout));
                        command.Parameters.Add(Database.CreateParameter<bool>("Enabled", SqlDbType.Bit, 1, true));
                        command.Parameters.Add(Database.CreateParameter<string>("BaseDN", SqlDbType.NVarChar, 256, baseDN));
                        command.Parameters.Add(Database.CreateParameter<DateTime>("NextSync", SqlDbType.DateTime, nextsync));
                        command.Parameters.Add(Database.CreateParameter<int>("SyncScheduleType", SqlDbType.Int, 4, syncScheduleType));
                        command.Parameters.Add(Database.CreateParameter<int>("SyncDaysOfWeek", SqlDbType.Int, 4, syncDaysOfWeek));
                        command.Parameters.Add(Database.CreateParameter<int>("SyncTime", SqlDbType.Int, 4, syncTime));
                        command.Parameters.Add(Database.CreateParameter<DateTime?>("LastSync", SqlDbType.DateTime, null));
                        command.Parameters.Add(Database.CreateParameter<int>("SyncPeriod", SqlDbType.Int, 4, syncPeriod));
                        command.Parameters.Add(Database.CreateParameter<string>("LastSyncStateMessage", SqlDbType.NVarChar, 1024, null)); //NULL
                        command.Parameters.Add(Database.CreateParameter<int>("LastSyncStatus", SqlDbType.Int, 4, 0)); //default
                        command.Parameters.Add(Database.CreateParameter<int>("Action", SqlDbType.Int, 4, action));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        var result = command.ExecuteNonQuery();
                        createSuccess = (result != 0);
                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception exception)
            {
                WrapException(exception, string.Format("Error during SyncSourceDAL.Create({0}): ", id));
            }
            return createSuccess;
        }

        /// <summary>
        /// Calls consumeAction at most once, on the first row with this ID. When none matches, the
        /// callback is not called and the method returns normally, so absence shows only as a
        /// callback that never ran.
        /// </summary>
        public void GetByID(Guid id, Action<SafeDataReader> consumeAction)
        {
            try
            {
                var query = string.Format("SELECT * FROM [{0}] WHERE ID = @ID", TableName);
                _log.DebugFormat("SQL query: {0}", query);
                using (var conn = Database.CreateConnection())
                {
                    conn.Open();

                    using (var dbCommand = Database.CreateCommand(query, conn))
                    {
                        dbCommand.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(dbCommand.Parameters));
                        using (var dataReader = dbCommand.ExecuteReader())
                        {
                            using (var safeDataReader = new SafeDataReader(dataReader))
                            {
                                if (dataReader.Read())
                                    consumeAction(safeDataReader);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

                var messageFail = string.Format("Error during SyncSourceDAL.GetByID({0})", id);
                WrapException(e, messageFail);
            }
        }
    }
}
