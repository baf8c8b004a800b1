/*
 * Reads and writes OTI proxy session rows in one SQL Server Compact table. Each public method
 * opens its own connection from Database.CreateConnection and builds its SQL from the shared
 * column-name constants, which also serve as the @-parameter names. Each logs the query and its
 * result to the debug logger and the EventLogger. On any exception a method logs a warning and
 * throws an ApplicationException wrapping the transformed exception. The two bulk methods run one
 * command per session inside a single ReadCommitted transaction that is committed after the loop.
 * The read methods map rows to OtiSession through two private helpers and then fill
 * WebConnectionUrl from a service resolved through ServiceProvider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;
using Csla.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.DataAccess.Interfaces;
using TelneLor.Server.Interfaces;


namespace TelneLor.Server.BusinessObjects.OTIProxy.DataAccess
{
    /// <summary>
    /// Data access for OtiSession rows behind IOtiSessionDAL. The class holds no per-instance
    /// state, so every call is independent and opens and disposes its own connection.
    /// </summary>
    public class OtiSessionDAL : IOtiSessionDAL
    {
        /// <summary>
        /// Inserted unbracketed into every statement through string.Format, so renaming it changes
        /// all the queries at once.
        /// </summary>
        private static readonly string TableName = "OTIProxy_Session";

        private static readonly string SessionIdColumnName = "SessionId";
        private static readonly string CreationDateColumnName = "CreationDate";
        private static readonly string LastModifiedDateColumnName = "LastModified";
        private static readonly string IpAddressColumnName = "IpAddress";
        private static readonly string SessionStateColumnName = "SessionState";
        private static readonly string UserIdColumnName = "UserId";
        private static readonly string TrafficColumnName = "Traffic";

        /// <summary>
        /// Static and shared by all instances. It carries the debug traces of queries, parameters
        /// and affected-row counts, while EventLogger receives the info and warning entries.
        /// </summary>
        private static readonly ISWLogger _logger = new SWLogger();

        /// <summary>
        /// Deletes each given session by id in one transaction. It returns true on success and
        /// throws on failure, so it never returns false. The affected-row count is not checked, so
        /// an id with no row is skipped silently. An empty sequence opens and commits an empty
        /// transaction and still returns true.
        /// </summary>
        public bool TryDeleteSessionsBulked(IEnumerable<OtiSession> sessionsToDelete)
        {
            _logger.DebugFormat("Deleting oti proxy sessions in bulk mode in table: {0}.", TableName);
            try
            {
                // Built once and reused for every session's command. Only the parameter value
                // changes per iteration.
                var deleteQuery = string.Format("DELETE FROM {0} WHERE {1} = @{2}", TableName, SessionIdColumnName, SessionIdColumnName);

                using (var connection = Database.CreateConnection())
                {
                    connection.Open();
                    // Begun before the loop so that all the deletes become visible together at the
                    // Commit below, or none of them do if one throws.
                    var transaction = (SqlCeTransaction)connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    foreach(var session in sessionsToDelete)
                    {
                        try
                        {
                            // A fresh command is created per session and disposed after its single
                            // ExecuteNonQuery, so parameters never pile up across iterations.
                            using (var command = Database.CreateCommand(deleteQuery, connection))
                            {
                                command.Parameters.Add(Database.CreateParameter(SessionIdColumnName, SqlDbType.NVarChar, session.SessionId));

                                _logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Rolls back the deletes already run in this call before reporting.
                            // The ApplicationException thrown below is caught by the outer
                            // handler, which logs and wraps it again, so one failure produces two
                            // event-log warnings.
                            transaction.Rollback();
                            var sbEx = new StringBuilder();
                            sbEx.AppendFormat("Error bulk deleting oti sessions in the {0} table.", TableName);
                            sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                            if (ex.InnerException != null)
                                sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                            // The message above is built from the original exception. Only after
                            // that is ex replaced by the result of TransformException, which
                            // becomes the InnerException of the thrown ApplicationException.
                            ex = Database.TransformException(ex);

                            EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                            throw new ApplicationException(sbEx.ToString(), ex);
                        }
                    }
                    // Reached only if every delete in the loop ran without an exception.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Also catches failures that happen before the loop, such as opening the
                // connection, and the ApplicationException rethrown from the per-session handler.
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error bulk deleting oti sessions in the {0} table.", TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                ex = Database.TransformException(ex);

                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                throw new ApplicationException(sbEx.ToString(), ex);
            }

            // Any path that does not throw ends here, so success is signalled by the absence of an
            // exception.
            return true;
        }

        /// <summary>
        /// Writes only the Traffic and LastModified columns for each session in one transaction.
        /// Like the bulk delete, it returns true or throws.
        /// </summary>
        public bool TryUpdateTrafficBulked(IEnumerable<OtiSession> sessions)
        {
            _logger.DebugFormat("Updating oti proxy traffic in bulk mode in table: {0}.", TableName);
            try
            {
                var query = string.Format("UPDATE {0} SET {1}=@{2}, {3}=@{4} WHERE {5} = @{6}", TableName,
                                  LastModifiedDateColumnName, LastModifiedDateColumnName,
                                  TrafficColumnName, TrafficColumnName, SessionIdColumnName, SessionIdColumnName);
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();
                    var transaction = (SqlCeTransaction)connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Captured once so that every row in the batch gets the same LastModified
                    // value. For example, three sessions updated in one call all share one UtcNow
                    // instant.
                    var lastModified = DateTime.UtcNow;
                    foreach(var session in sessions)
                    {
                        try
                        {
                            // Set on the in-memory object before the command runs, so the object
                            // keeps the new stamp even if a later row fails and the transaction is
                            // rolled back.
                            session.LastModified = lastModified;
                            using (var command = Database.CreateCommand(query, connection))
                            {
                                command.Parameters.Add(Database.CreateParameter(LastModifiedDateColumnName, SqlDbType.DateTime, session.LastModified));
                                command.Parameters.Add(Database.CreateParameterWithValue(TrafficColumnName, SqlDbType.BigInt,session.Traffic));
                                command.Parameters.Add(Database.CreateParameter(SessionIdColumnName, SqlDbType.NVarChar,session.SessionId));

                                _logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                                var affectedRows = command.ExecuteNonQuery();

                                _logger.DebugFormat("SQL result: {0}", affectedRows);

                                // Exactly one row is expected per session id. A count of 0, such
                                // as for an id with no row, only logs a warning. The loop
                                // continues and the batch is still committed.
                                if (affectedRows == 1)
                                {
                                    var message = string.Format("The oti session with Id: {0} has been updated in the {1} table.",
                                        session.SessionId, TableName);
                                    _logger.DebugFormat(message);
                                    EventLogger.Instance.LogInfo(message, EventLogger.EventId.OtiSessionDalProcessor);
                                }
                                else
                                {
                                    var message = string.Format("Could not update oti session with Id: {0} in the {1} table.",
                                        session.SessionId, TableName);
                                    _logger.Warn(message);
                                    EventLogger.Instance.LogWarning(message, EventLogger.EventId.OtiSessionDalProcessor);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Undoes the updates already run in this batch. The in-memory
                            // LastModified values set above are not reverted.
                            transaction.Rollback();

                            var sbEx = new StringBuilder();
                            sbEx.AppendFormat("Error bulk updating oti sessions in the {0} table.", TableName);
                            sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                            if (ex.InnerException != null)
                                sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);
                            ex = Database.TransformException(ex);
                            EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);
                            throw new ApplicationException(sbEx.ToString(), ex);
                        }
                    }
                    // Commits all the per-session updates together, including those that matched
                    // no row.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Wraps every failure, including the ApplicationException already thrown by the
                // per-session handler, so that exception reaches the caller wrapped a second time.
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error bulk updating oti sessions in the {0} table.", TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);
                ex = Database.TransformException(ex);
                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);
                throw new ApplicationException(sbEx.ToString(), ex);
            }
            // Any path that does not throw ends here.
            return true;
        }

        /// <summary>
        /// Single-session form of the traffic update, without an explicit transaction. It returns
        /// true when at least one row matched and false when none did, and it throws
        /// ApplicationException on any exception.
        /// </summary>
        public bool TryUpdateTraffic(OtiSession otiSession)
        {
            var result = false;
            _logger.DebugFormat("Updating oti proxy session traffic: sessionId: {0} in table: {1}.", otiSession.SessionId, TableName);
            try
            {
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();

                    var query = string.Format("UPDATE {0} SET {1}=@{2}, {3}=@{4} WHERE {5} = @{6}",
                        TableName, LastModifiedDateColumnName, LastModifiedDateColumnName,
                        TrafficColumnName,TrafficColumnName,SessionIdColumnName ,SessionIdColumnName);

                    _logger.DebugFormat("SQL query for oti session Update: {0}.", query);

                    using (var command = Database.CreateCommand(query, connection))
                    {                        
                        // Stamped on the passed object before the command is built, so the caller
                        // sees the new LastModified even when no row matches.
                        var now = DateTime.UtcNow;

                        otiSession.LastModified = now;

                        command.Parameters.Add(Database.CreateParameter(LastModifiedDateColumnName, SqlDbType.DateTime, otiSession.LastModified));
                        command.Parameters.Add(Database.CreateParameterWithValue(TrafficColumnName, SqlDbType.BigInt, otiSession.Traffic));
                        command.Parameters.Add(Database.CreateParameter(SessionIdColumnName, SqlDbType.NVarChar,otiSession.SessionId));

                        _logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        var affectedRows = command.ExecuteNonQuery();

                        _logger.DebugFormat("SQL result: {0}", affectedRows);

                        // The test here is "> 0", while the bulk variant tests "== 1". A duplicate
                        // session id would count as success here but would log a warning in the
                        // bulk path.
                        if (affectedRows > 0)
                        {
                            var message = string.Format("The oti session with Id: {0} has been updated in the {1} table.", otiSession.SessionId, TableName);
                            _logger.DebugFormat(message);
                            EventLogger.Instance.LogInfo(message, EventLogger.EventId.OtiSessionDalProcessor);
                            result = true;                            
                        }
                        else
                        {
                            // A zero-row update returns false with an error log rather than
                            // throwing, so callers must check the return value.
                            var message = string.Format("Error caught during updating oti session with Id: {0} in the {1} table.", otiSession.SessionId, TableName);
                            _logger.Error(message);
                            EventLogger.Instance.LogWarning(message, EventLogger.EventId.OtiSessionDalProcessor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names the session id so that a failure can be matched to the row it
                // concerns.
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error updating oti session [{0}] to the {1} table.", otiSession.SessionId, TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                ex = Database.TransformException(ex);

                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                throw new ApplicationException(sbEx.ToString(), ex);
            }
            return result;
        }

        /// <summary>
        /// Adds a new session row. It returns true when exactly one row was inserted and false
        /// otherwise, and it throws ApplicationException on any exception, such as a duplicate key.
        /// </summary>
        public bool TryInsert(OtiSession otiSession)
        {
            var result = false;

            _logger.DebugFormat("Inserting oti session with Id: {0}, ipAddress: {1}, UserId: {2}",
                otiSession.SessionId, otiSession.IpAddress, otiSession.UserId);

            try
            {
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();

                    // Placeholders 1 to 7 list the columns and 8 to 14 repeat the same names as
                    // parameters, so the column order and the value order must match. For example,
                    // {1} is SessionId and {8} is @SessionId.
                    var insertQuery = string.Format(
                    "INSERT INTO {0} ({1}, {2}, {3}, {4}, {5}, {6}, {7}) VALUES (@{8}, @{9}, @{10}, @{11}, @{12}, @{13}, @{14})",
                    TableName, SessionIdColumnName, CreationDateColumnName, LastModifiedDateColumnName, IpAddressColumnName,
                    SessionStateColumnName, TrafficColumnName, UserIdColumnName,
                    SessionIdColumnName, CreationDateColumnName, LastModifiedDateColumnName, IpAddressColumnName,
                    SessionStateColumnName, TrafficColumnName, UserIdColumnName);

                    _logger.DebugFormat("SQL query for oti session insert: {0}.", insertQuery);

                    using (var command = Database.CreateCommand(insertQuery, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter(SessionIdColumnName, SqlDbType.NVarChar, otiSession.SessionId));
                        command.Parameters.Add(Database.CreateParameter(CreationDateColumnName, SqlDbType.DateTime, otiSession.CreationDate));
                        // Taken from the object as it is, not stamped here, so the caller is
                        // expected to have set both CreationDate and LastModified.
                        command.Parameters.Add(Database.CreateParameter(LastModifiedDateColumnName, SqlDbType.DateTime, otiSession.LastModified));
                        command.Parameters.Add(Database.CreateParameter(IpAddressColumnName, SqlDbType.NVarChar, otiSession.IpAddress));
                        // The enum is stored as an int. InitFromReader and CreateFromReader read
                        // it back through an int-to-byte-to-enum cast.
                        command.Parameters.Add(Database.CreateParameterWithValue(SessionStateColumnName, SqlDbType.Int, (int)otiSession.SessionState));
                        // Every new row starts with Traffic 0, whatever value otiSession.Traffic
                        // holds. Only the update methods write real traffic values.
                        command.Parameters.Add(Database.CreateParameterWithValue(TrafficColumnName, SqlDbType.BigInt, 0L));
                        command.Parameters.Add(Database.CreateParameter(UserIdColumnName, SqlDbType.UniqueIdentifier, otiSession.UserId));

                        var affectedRows = command.ExecuteNonQuery();

                        _logger.DebugFormat("SQL result for oti session insert: {0}", affectedRows);

                        // Any count other than 1 is treated as failure and returns false.
                        if (affectedRows == 1)
                        {
                            var message = string.Format("The new oti session [{0}] has been inserted into the {1} table.", otiSession.SessionId, TableName);
                            _logger.DebugFormat(message);
                            EventLogger.Instance.LogInfo(message, EventLogger.EventId.OtiSessionDalProcessor);
                            result = true;
                        }
                        else
                        {
                            var message = string.Format("Error inserting new oti session [{0}] to the {1} table.", otiSession.SessionId, TableName);
                            _logger.Error(message);
                            EventLogger.Instance.LogWarning(message, EventLogger.EventId.OtiSessionDalProcessor);
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error adding new oti session [{0}] to the {1} table.", otiSession.SessionId, TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                ex = Database.TransformException(ex);

                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                throw new ApplicationException(sbEx.ToString(), ex);
            }

            return result;
        }

        /// <summary>
        /// Deletes one session by id outside any transaction. It returns true only when exactly one
        /// row was removed. For an unknown id, 0 rows are affected, so it logs an error and returns
        /// false. Exceptions are wrapped in ApplicationException.
        /// </summary>
        public bool Delete(string sessionId)
        {
            var result = false;

            _logger.DebugFormat("Deleting oti session with Id: {0}.", sessionId);
            try
            {
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();
                    // Same statement text as the bulk delete, rebuilt per call.
                    var deleteQuery = string.Format("DELETE FROM {0} WHERE {1} = @{2}", TableName, SessionIdColumnName, SessionIdColumnName);
                    _logger.DebugFormat("SQL query for oti session delete: {0}.", deleteQuery);

                    using (var command = Database.CreateCommand(deleteQuery, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter(SessionIdColumnName, SqlDbType.NVarChar, sessionId));

                        var affectedRows = command.ExecuteNonQuery();

                        _logger.DebugFormat("SQL result for oti session insert: {0}", affectedRows);

                        // The method reports true only for exactly one deleted row, so a count of
                        // 2 would also return false, even though both rows are gone.
                        if (affectedRows == 1)
                        {
                            var deleteMessage = string.Format("The oti session [{0}] has been deleted from the {1} table.", sessionId, TableName);
                            _logger.DebugFormat(deleteMessage);
                            EventLogger.Instance.LogInfo(deleteMessage, EventLogger.EventId.OtiSessionDalProcessor);
                            result = true;
                        }
                        else
                        {
                            var deleteErrorMessage = string.Format("Error happened during deleting oti session [{0}] to the {1} table.", sessionId, TableName);
                            _logger.Error(deleteErrorMessage);
                            EventLogger.Instance.LogWarning(deleteErrorMessage, EventLogger.EventId.OtiSessionDalProcessor);
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The same log-and-wrap pattern as the other methods, so callers only ever see
                // ApplicationException from this class.
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error deleting oti session [{0}] to the {1} table.", sessionId, TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                ex = Database.TransformException(ex);

                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                throw new ApplicationException(sbEx.ToString(), ex);
            }

            return result;
        }
        
        /// <summary>
        /// Overwrites every column except SessionId, which is only used in the WHERE clause, and
        /// stamps LastModified with the current UTC time. A zero-row result is only logged, so the
        /// caller gets no signal that the session was missing.
        /// </summary>
        public void Update(OtiSession otiSession)
        {
            _logger.DebugFormat("Updating oti proxy session: sessionId: {0} in table: {1}.", otiSession.SessionId, TableName);
            try
            {
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();

                    // The column and parameter names here are written literally rather than taken
                    // from the constants. The parameters added below take their names from the
                    // constants, so renaming a constant also requires editing this text.
                    var query = string.Format("UPDATE {0} SET " +
                                              "CreationDate=@CreationDate," +
                                              "LastModified=@LastModified," +
                                              "IpAddress=@IpAddress," +
                                              "SessionState=@SessionState," +
                                              "UserId=@UserId, " +
                                              "Traffic=@Traffic " +
                                              "WHERE SessionId = @SessionId", TableName);
                    _logger.DebugFormat("SQL query for oti session Update: {0}.", query);

                    using (var command = Database.CreateCommand(query, connection))
                    {
                        // Stamped on the passed object before execution, so the object and the row
                        // carry the same timestamp.
                        otiSession.LastModified = DateTime.UtcNow;

                        command.Parameters.Add(Database.CreateParameter(CreationDateColumnName, SqlDbType.DateTime, otiSession.CreationDate));
                        command.Parameters.Add(Database.CreateParameter(LastModifiedDateColumnName, SqlDbType.DateTime, otiSession.LastModified));
                        command.Parameters.Add(Database.CreateParameter(IpAddressColumnName, SqlDbType.NVarChar, otiSession.IpAddress));
                        command.Parameters.Add(Database.CreateParameterWithValue(SessionStateColumnName, SqlDbType.Int, (int) otiSession.SessionState));
                        command.Parameters.Add(Database.CreateParameterWithValue(TrafficColumnName, SqlDbType.BigInt,otiSession.Traffic));
                        command.Parameters.Add(Database.CreateParameter(UserIdColumnName, SqlDbType.UniqueIdentifier, otiSession.UserId));
                        command.Parameters.Add(Database.CreateParameter(SessionIdColumnName, SqlDbType.NVarChar, otiSession.SessionId));


                        _logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        var affectedRows = command.ExecuteNonQuery();

                        _logger.DebugFormat("SQL result: {0}", affectedRows);

                        // Uses "> 0", matching TryUpdateTraffic. Nothing is returned either way.
                        if (affectedRows > 0)
                        {
                            var message = string.Format("The oti session with Id: {0} has been updated in the {1} table.", otiSession.SessionId, TableName);
                            _logger.DebugFormat(message);
                            EventLogger.Instance.LogInfo(message, EventLogger.EventId.OtiSessionDalProcessor);
                        }
                        else
                        {
                            var message = string.Format("Error caught during updating oti session with Id: {0} in the {1} table.", otiSession.SessionId, TableName);
                            _logger.Error(message);
                            EventLogger.Instance.LogWarning(message, EventLogger.EventId.OtiSessionDalProcessor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps and rethrows, so a failed update surfaces to the caller only as an
                // exception, never as a return value.
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error updating oti session [{0}] to the {1} table.", otiSession.SessionId, TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                ex = Database.TransformException(ex);

                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                throw new ApplicationException(sbEx.ToString(), ex);
            }
        }

        /// <summary>
        /// Runs an unfiltered SELECT over the whole table and adds one OtiSession per row to
        /// sessionList through CreateFromReader. An empty table adds nothing and raises no error.
        /// </summary>
        public void Select(OtiSessionList.SelectCriteria criteria, OtiSessionList sessionList)
        {
            _logger.DebugFormat("Selecting all oti sessions from database.");
            try
            {
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();

                    // The column names are bracketed here, and the rows are read back by name
                    // through GetOrdinal, so the column order in this list does not affect the
                    // mapping.
                    var selectQuery = string.Format("SELECT [{0}],[{1}],[{2}],[{3}],[{4}],[{5}],[{6}] FROM {7}",                                        
                                                    SessionIdColumnName, CreationDateColumnName, LastModifiedDateColumnName,
                                                    IpAddressColumnName, SessionStateColumnName, UserIdColumnName, 
                                                    TrafficColumnName,TableName);

                    _logger.DebugFormat("SQL query for all oti sessions select: {0}.", selectQuery);

                    using (var command = Database.CreateCommand(selectQuery, connection))
                    {
                        using (var dataReader = command.ExecuteReader())
                        {
                            // Csla's SafeDataReader returns default values instead of throwing
                            // when a column holds DBNull, so a NULL column becomes an empty
                            // string, zero or a default date or Guid on the session.
                            using (var safeDataReader = new SafeDataReader(dataReader))
                            {
                                while (safeDataReader.Read())
                                {
                                    var session = CreateFromReader(safeDataReader);
                                    // Resolved for every row, and WebConnectionUrl is computed
                                    // from the session id rather than stored in the table, so it
                                    // is recomputed on each load.
                                    var urlBuilder = TelneLor.Server.Common.ServiceProvider.ServiceProvider.Instance.GetService<RoleOTIProxy.Common.MrcAgent.Interfaces.IAgentConnectionUrlBuilder>();
                                    session.WebConnectionUrl = urlBuilder.BuildUrl(session.SessionId);
                                    sessionList.Add(session);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error selecting oti sessions from the {0} table.", TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                ex = Database.TransformException(ex);

                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                throw new ApplicationException(sbEx.ToString(), ex);
            }
        }

        /// <summary>
        /// Fills the caller's OtiSession from the row with the given id. If no row matches, the
        /// object is left unchanged and no error is raised, so callers cannot tell a miss from a
        /// hit by the return value. Only the first matching row is used.
        /// </summary>
        public void SelectBySessionId(string sessionId, OtiSession session)
        {
            _logger.DebugFormat("Selecting oti session from database by session id:{0}.", sessionId);

            try
            {
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();

                    var selectQuery = string.Format("SELECT [{0}],[{1}],[{2}],[{3}],[{4}],[{5}],[{6}] FROM {7} Where {8}=@{9}",
                                                    SessionIdColumnName, CreationDateColumnName, LastModifiedDateColumnName,
                                                    IpAddressColumnName, SessionStateColumnName, UserIdColumnName, 
                                                    TrafficColumnName,TableName,
                                                    SessionIdColumnName, SessionIdColumnName);

                    _logger.DebugFormat("SQL query for selecting oti session with id: {0} select: {1}.", sessionId, selectQuery);

                    using (var command = Database.CreateCommand(selectQuery, connection))
                    {
                        // The id is passed as a parameter rather than spliced into the query text.
                        command.Parameters.Add(Database.CreateParameter(SessionIdColumnName, SqlDbType.NVarChar, sessionId));
                        using (var dataReader = command.ExecuteReader())
                        {
                            using (var safeDataReader = new SafeDataReader(dataReader))
                            {
                                // Read is called once, so any further rows with the same id are
                                // ignored.
                                if (safeDataReader.Read())
                                {
                                    InitFromReader(safeDataReader, session);

                                    // WebConnectionUrl is set only when a row was found, the same
                                    // way Select does it for each row.
                                    var urlBuilder = TelneLor.Server.Common.ServiceProvider.ServiceProvider.Instance.GetService<RoleOTIProxy.Common.MrcAgent.Interfaces.IAgentConnectionUrlBuilder>();
                                    session.WebConnectionUrl = urlBuilder.BuildUrl(session.SessionId);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names the requested id, which may not exist in the table.
                var sbEx = new StringBuilder();
                sbEx.AppendFormat("Error selecting oti session {0} from the {1} table.", sessionId, TableName);
                sbEx.AppendFormat(" Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);

                if (ex.InnerException != null)
                    sbEx.AppendFormat(" Inner exception: {0}", ex.InnerException);

                ex = Database.TransformException(ex);

                EventLogger.Instance.LogWarning(sbEx.ToString(), EventLogger.EventId.OtiSessionDalProcessor);

                throw new ApplicationException(sbEx.ToString(), ex);
            }
        }
       
        #region Private methods

        /// <summary>
        /// Copies the seven stored columns onto an existing session object. It mirrors
        /// CreateFromReader, so a column added to one helper must be added to the other. Neither
        /// helper sets WebConnectionUrl; the callers do that.
        /// </summary>
        private void InitFromReader(SafeDataReader safeDataReader, OtiSession session)
        {
            // Ordinals are looked up by name on every call. This works with any column order in
            // the SELECT, but it fails if a column is missing from the query.
            var sessionIdIndex = safeDataReader.GetOrdinal(SessionIdColumnName);
            var creationDateIndex = safeDataReader.GetOrdinal(CreationDateColumnName);
            var lastModifiedIndex = safeDataReader.GetOrdinal(LastModifiedDateColumnName);
            var pAddressIndex = safeDataReader.GetOrdinal(IpAddressColumnName);
            var sessionStateIndex = safeDataReader.GetOrdinal(SessionStateColumnName);
            var userIdIndex = safeDataReader.GetOrdinal(UserIdColumnName);
            var trafficIndex = safeDataReader.GetOrdinal(TrafficColumnName);

            session.SessionId = safeDataReader.GetString(sessionIdIndex);
            session.CreationDate = safeDataReader.GetDateTime(creationDateIndex);
            session.LastModified = safeDataReader.GetDateTime(lastModifiedIndex);
            session.IpAddress = safeDataReader.GetString(pAddressIndex);
            // The stored int is narrowed to byte before becoming the enum. A stored 3 becomes
            // state 3, and in the default unchecked context a value above 255 keeps only its low 8
            // bits, so 258 would become 2.
            session.SessionState = (OtiSessionState) (byte)safeDataReader.GetInt32(sessionStateIndex);
            session.UserId = safeDataReader.GetGuid(userIdIndex);
            session.Traffic = safeDataReader.GetInt64(trafficIndex);
        }

        /// <summary>
        /// Builds a new OtiSession from the current row with the same mapping as InitFromReader.
        /// Select uses it for every row, whereas SelectBySessionId fills an object the caller
        /// supplies.
        /// </summary>
        private OtiSession CreateFromReader(SafeDataReader safeDataReader)
        {
            var sessionIdIndex = safeDataReader.GetOrdinal(SessionIdColumnName);
            var creationDateIndex = safeDataReader.GetOrdinal(CreationDateColumnName);
            var lastModifiedIndex = safeDataReader.GetOrdinal(LastModifiedDateColumnName);
            var pAddressIndex = safeDataReader.GetOrdinal(IpAddressColumnName);
            var sessionStateIndex = safeDataReader.GetOrdinal(SessionStateColumnName);
            var userIdIndex = safeDataReader.GetOrdinal(UserIdColumnName);
            var trafficIndex = safeDataReader.GetOrdinal(TrafficColumnName);

            // The object initializer sets all seven properties. WebConnectionUrl is left for
            // Select to assign.
            var session = new OtiSession()
            {
                SessionId = safeDataReader.GetString(sessionIdIndex),
                CreationDate = safeDataReader.GetDateTime(creationDateIndex),
                LastModified = safeDataReader.GetDateTime(lastModifiedIndex),
                IpAddress = safeDataReader.GetString(pAddressIndex),
                SessionState = (OtiSessionState)(byte)safeDataReader.GetInt32(sessionStateIndex),
                UserId = safeDataReader.GetGuid(userIdIndex),
                Traffic = safeDataReader.GetInt64(trafficIndex)
            };
            return session;
        }

        
        #endregion
    }
}
