/*
 * Reads and writes sync group rows in CentralServer_SyncGroups, each tying an ID to a
 * SyncSource_ID, a GroupLdap_ID, a name and a license type. Every method opens its own connection,
 * runs one parameterized command built from the TableName constant, and logs the SQL, its
 * parameters and the result at debug level. Reads do not build objects: they hand a SafeDataReader
 * positioned on each matching row to a caller callback, so column mapping must finish inside that
 * callback. Any failure, including an exception thrown by the callback, goes to WrapException,
 * which logs it and throws an ApplicationException.
 */
using System;
using System.Data;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using Csla.Data;
using TelneLor.Server.Common;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public class SyncGroupDAL : ISyncGroupDAL
    {
        #region ISyncGroupDAL implementation
        /// <summary>
        /// One logger per DAL instance; methods write SQL, parameters and row counts through it at
        /// debug level, and WrapException writes failures at error level.
        /// </summary>
        private readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Spliced into every query with string.Format, so it must stay a fixed identifier; all
        /// caller data goes in as parameters instead.
        /// </summary>
        private const string TableName = "CentralServer_SyncGroups";

        /// <summary>
        /// Inserts one sync group row and returns true when the insert reports a nonzero
        /// affected-row count. A database error does not return false: WrapException always throws,
        /// so false can only mean the INSERT affected no rows.
        /// </summary>
        public bool Create(Guid id, Guid syncSourceId, Guid groupLdapId, string name, int licenseType)
        {
            var createSuccess = false;
            try
            {
                using (var c = Database.CreateConnection())
                {
                    c.Open();

                    var sqlInsert = string.Format(@"INSERT INTO {0} (ID, SyncSource_ID, GroupLdap_ID, Name, LicenseType) 
                                                   VALUES (@ID, @SyncSource_ID, @GroupLdap_ID, @Name, @LicenseType)", TableName);

                    _log.DebugFormat("SQL query: {0}", sqlInsert);
                    using (var command = Database.CreateCommand(sqlInsert, c))
                    {

                        command.Parameters.Add(Database.CreateParameter<Guid>("ID", SqlDbType.UniqueIdentifier, id));
                        command.Parameters.Add(Database.CreateParameter<Guid>("SyncSource_ID", SqlDbType.UniqueIdentifier, syncSourceId));
                        command.Parameters.Add(Database.CreateParameter<Guid>("GroupLdap_ID", SqlDbType.UniqueIdentifier, groupLdapId));
                        command.Parameters.Add(Database.CreateParameter<string>("Name", SqlDbType.NVarChar, 256, name));
                        command.Parameters.Add(Database.CreateParameter<int>("LicenseType", SqlDbType.Int, 4, licenseType));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        var result = command.ExecuteNonQuery();
                        _log.DebugFormat("SQL result: {0}", result);

                        createSuccess = (result != 0);
                    }
                }
            }
            catch (Exception e)
            {
                WrapException(e, string.Format("Error during SyncGroupDAL.Create({0}): ", id));
            }
            return createSuccess;
        }

        /// <summary>
        /// Calls consumeAction at most once, with the reader already on the first row whose ID
        /// matches; when no row matches, the callback is not called and the method returns
        /// normally, so callers must detect "not found" themselves. The reader and connection are
        /// open only while the callback runs.
        /// </summary>
        public void GetById(Guid id, Action<SafeDataReader> consumeAction)
        {
            try
            {
                using (var c = Database.CreateConnection())
                {
                    c.Open();

                    var sqlQuery = string.Format(@"SELECT * FROM [{0}] WHERE ID = @ID", TableName);

                    _log.DebugFormat("SQL query: {0}", sqlQuery);
                    using (var command = Database.CreateCommand(sqlQuery, c))
                    {
                        command.Parameters.Add(Database.CreateParameter<Guid>("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        using (IDataReader dataReader = command.ExecuteReader())
                        {
                            using (var safeDataReader = new SafeDataReader(dataReader))
                            {
                                // Only the first row is consumed; any further matching rows are
                                // left unread.
                                if (dataReader.Read())
                                {
                                    consumeAction(safeDataReader);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

                var messageFail = String.Format("Error during SyncGroupDAL.GetByID({0})", id);
                WrapException(e, messageFail);
            }
        }

        /// <summary>
        /// Calls consumeAction once per group whose SyncSource_ID equals id, in whatever order the
        /// database returns them (there is no ORDER BY); zero matches means zero calls. The
        /// connection stays open for the whole loop, so a slow callback keeps it busy.
        /// </summary>
        public void GetSyncGroupsBySourceId(Guid id, Action<SafeDataReader> consumeAction)
        {
            try
            {
                using (var c = Database.CreateConnection())
                {
                    c.Open();
                    var sqlQuery = string.Format(@"SELECT * FROM {0} WHERE SyncSource_ID=@SyncSource_ID", TableName);
                    _log.DebugFormat("SQL query: {0}", sqlQuery);
                    using (IDbCommand command = Database.CreateCommand(sqlQuery, c))
                    {
                        command.Parameters.Add(Database.CreateParameter<Guid>("SyncSource_ID", SqlDbType.UniqueIdentifier, id));
                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                        using (IDataReader dataReader = command.ExecuteReader())
                        {
                            using (var safeDataReader = new SafeDataReader(dataReader))
                            {
                                while (safeDataReader.Read())
                                {
                                    consumeAction(safeDataReader);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // This message carries no id, so the failing source ID appears only in the
                // debug-logged parameters.
                WrapException(e, string.Format("Error during SyncGroupDAL.GetSyncGroupsBySourceId(): "));
            }
        }

        /// <summary>
        /// Overwrites Name and LicenseType of the row with this ID and returns the affected-row
        /// count, 0 when no row has that ID. SyncSource_ID and GroupLdap_ID cannot be changed here.
        /// </summary>
        public int Update(Guid id, string name, int licenseType)
        {
            var result = 0;
            try
            {
                using (var c = Database.CreateConnection())
                {
                    c.Open();

                    var query = string.Format("UPDATE {0} SET Name=@Name, LicenseType=@LicenseType WHERE ID = @ID", TableName);
                    _log.DebugFormat("SQL query: {0}", query);
                    using (var command = Database.CreateCommand(query, c))
                    {
                        command.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        command.Parameters.Add(Database.CreateParameter("Name", SqlDbType.NVarChar, 256, name));
                        command.Parameters.Add(Database.CreateParameter("LicenseType", SqlDbType.Int, 4, licenseType));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                        result = command.ExecuteNonQuery();
                        _log.DebugFormat("SQL result: {0}", result);
                    }

                }
            }
            catch (Exception e)
            {
                WrapException(e, string.Format("Error during SyncGroupDAL.Update({0}): ", id));
            }

            return result;
        }

        /// <summary>
        /// Returns the affected-row count, so 0 means nothing matched; a database error throws
        /// through WrapException rather than returning 0.
        /// </summary>
        public int Delete(Guid id)
        {
            var result = 0;

            try
            {
                using (var c = Database.CreateConnection())
                {
                    c.Open();

                    var sqlDelete = string.Format(@"DELETE FROM {0} WHERE ID = @ID", TableName);
                    _log.DebugFormat("SQL query: {0}", sqlDelete);
                    using (var deleteCommand = Database.CreateCommand(sqlDelete, c))
                    {
                        deleteCommand.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(deleteCommand.Parameters));
                        result = deleteCommand.ExecuteNonQuery();
                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception e)
            {
                WrapException(e, string.Format("Error during SyncGroupDAL.Delete({0}): ", id));
            }

            return result;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Never returns normally. It appends the exception message and, when present, one level of
        /// inner exception message to messageFail. It logs that text as an error and as an
        /// event-log warning under the SyncGroupDAL event ID. It then throws an
        /// ApplicationException whose message is messageFail alone, with the result of
        /// Database.TransformException as its inner exception. Callers rely on this throw: their
        /// default return values are reached only after a successful command.
        /// </summary>
        private void WrapException(Exception exception, string messageFail)
        {
            var log = String.Format("{0} Exception: {1}", messageFail, exception.Message);
            if (exception.InnerException != null)
                log += String.Format(" Inner Exception: {0}", exception.InnerException.Message);
            _log.Error(log);
            EventLogger.Instance.LogWarning(log, EventLogger.EventId.SyncGroupDALException);
            exception = Database.TransformException(exception);

            throw new ApplicationException(messageFail, exception);
        }
        #endregion
    }
}
