/*
 * Reads and writes rows of the CentralServer_UnattendedAgents table, with one method per member of
 * IUnattendedAgentDAL. Every method follows the same path: open a fresh connection from Database,
 * build the SQL text around TableName, add typed parameters, log the query, parameters and result
 * at debug level, then run it. MarkAsDeleted only flags a row, and the queries other than
 * GetAllMarkedAsDeleted skip flagged rows, while Update, Delete and the Set methods match any row
 * by ID. Any failure is logged and rethrown as an ApplicationException built by WrapException.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using Csla.Data;
using System.Data;
using Csla;
using System.Data.SqlClient;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    /// <summary>
    /// The only field shared between calls is the logger; each method opens and disposes its own
    /// connection, command and reader.
    /// </summary>
    public class UnattendedAgentDAL : IUnattendedAgentDAL
    {
        /// <summary>
        /// Formatted into every statement; because it is a constant, no caller input goes into the
        /// SQL text, and caller values reach the server only as parameters.
        /// </summary>
        private const string TableName = "CentralServer_UnattendedAgents";
        /// <summary>
        /// Used for the debug traces of query, parameters and row count, and for the error text
        /// written by WrapException.
        /// </summary>
        private readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Adds a new agent row with MarkedAsDeleted false, so it is visible to GetById and
        /// GetAllByStatus at once; returns true only when the insert reports exactly one row.
        /// </summary>
        public bool Create(Guid id, string computerName, int status)
        {
            bool result = false;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText =
                        string.Format(@"INSERT INTO {0} (ID, ComputerName, Status, MarkedAsDeleted) 
                                                   VALUES (@ID, @ComputerName, @Status, @MarkedAsDeleted)", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        // ComputerName is declared as NVarChar of length 16 and Status as a 4-byte
                        // Int, the same sizes Update uses.
                        cmd.Parameters.Add(Database.CreateParameter("ComputerName", SqlDbType.NVarChar, 16, computerName));
                        cmd.Parameters.Add(Database.CreateParameter("Status", SqlDbType.Int, 4, status));
                        // Stored as not deleted; MarkAsDeleted is the only method in this class
                        // that sets the flag to true.
                        cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeleted", SqlDbType.Bit, false));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        int rowsAffected = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", rowsAffected);

                        result = rowsAffected == 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // The wrapped exception is thrown here, so a database error never shows up as
                // false; false means the statement ran but reported a row count other than 1.
                throw WrapException(ex, String.Format("Error during UnattendedAgentDAL.Create({0}): ", id));
            }
            
            return result;
        }

        /// <summary>
        /// Passes the row with this ID to consumeAction once, and only if it exists and is not
        /// flagged as deleted; with no match consumeAction is never called, so the caller must
        /// treat an untouched state as not found.
        /// </summary>
        public void GetById(Guid id, Action<SafeDataReader> consumeAction)
        {
            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    // Flagged rows are excluded, so an agent marked by MarkAsDeleted reads as
                    // missing here even though Update and Delete still find it by ID.
                    string commandText = string.Format("SELECT * FROM [{0}] WHERE (ID = @ID) AND (MarkedAsDeleted = 0)", 
                                                       TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        // consumeAction reads through the SafeDataReader wrapper over the same
                        // reader that dr.Read advanced; both are disposed when this block ends, so
                        // the callback must copy what it needs and not keep the reader.
                        using (var dr = cmd.ExecuteReader())
                        using (var reader = new SafeDataReader(dr))
                            if (dr.Read())
                            {
                                consumeAction(reader);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = string.Format("Error during UnattendedAgentDAL.GetByID({0})", id);

                throw WrapException(ex, errorMsg);
            }
        }

        /// <summary>
        /// Overwrites computer name, status and both certificate columns of the row with this ID,
        /// whether or not it is flagged as deleted; returns true when exactly one row changed and
        /// false when no row has the ID.
        /// </summary>
        public bool Update(Guid id, string computerName, int status, Guid? certificateId, 
                           string certificateThumbprint)
        {
            int result = 0;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    // Every call writes all four columns, so a caller changing only the status
                    // must pass the current computer name and certificate values back in or they
                    // are overwritten.
                    string commandText =
                        string.Format("UPDATE {0} SET ComputerName=@ComputerName, Status=@Status, Certificate_ID=@Certificate_ID, CertificateThumbprint=@CertificateThumbprint WHERE ID = @ID", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        cmd.Parameters.Add(Database.CreateParameter("ComputerName", SqlDbType.NVarChar, 16, computerName));
                        cmd.Parameters.Add(Database.CreateParameter("Status", SqlDbType.Int, 4, status));
                        cmd.Parameters.Add(Database.CreateParameter("Certificate_ID", SqlDbType.UniqueIdentifier, certificateId));
                        cmd.Parameters.Add(Database.CreateParameter("CertificateThumbprint", SqlDbType.NVarChar, 40, certificateThumbprint));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        result = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = String.Format("Error during UnattendedAgentDAL.Update({0}): ", id);
                throw WrapException(ex, errorMsg);
            }

            return result == 1;
        }

        /// <summary>
        /// Removes the row outright, unlike MarkAsDeleted which only flags it; returns true when
        /// exactly one row was removed and false when none had the ID.
        /// </summary>
        public bool Delete(Guid id)
        {
            int result = 0;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText = string.Format("DELETE FROM {0} WHERE ID = @ID", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        result = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = String.Format("Error during UnattendedAgentDAL.Delete({0}): ", id);
                throw WrapException(ex, errorMsg);
            }

            return result == 1;
        }

        /// <summary>
        /// Calls consumeSingleEntityAction once per non-deleted row, in whatever order the server
        /// returns them; a null status gives every non-deleted row, otherwise only rows whose
        /// Status equals it.
        /// </summary>
        public void GetAllByStatus(int? status, Action<SafeDataReader> consumeSingleEntityAction)
        {
            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText =
                        string.Format("SELECT * FROM {0} WHERE (MarkedAsDeleted = 0)",
                                      TableName);
                    // The filter is appended only for a non-null value: for status 3 the query
                    // ends with WHERE (MarkedAsDeleted = 0) AND Status=@Status and @Status is 3.
                    if (status != null)
                    {
                        commandText += " AND Status=@Status";
                    }

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        // The parameter is added in both cases; with a null status the text holds
                        // no @Status, so the 0 given here filters nothing.
                        cmd.Parameters.Add(Database.CreateParameter("Status", SqlDbType.Int, 4, 
                                           (status == null) ? 0 : status.Value));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        using (var dr = cmd.ExecuteReader())
                        using (var reader = new SafeDataReader(dr))
                            while (dr.Read())
                            {
                                consumeSingleEntityAction(reader);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = String.Format("Error during UnattendedAgentDAL.GetAllByStatus({0}): ",
                                             status);

                throw WrapException(ex, errorMsg);
            }
        }

        /// <summary>
        /// Counts the same rows GetAllByStatus would pass to its callback, using the same optional
        /// status filter, without reading them.
        /// </summary>
        public int CountAllByStatus(int? status)
        {
            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText =
                        string.Format("SELECT COUNT(ID) FROM {0} WHERE (MarkedAsDeleted = 0)",
                                      TableName);
                    if (status != null)
                    {
                        commandText += " AND Status=@Status";
                    }

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("Status", SqlDbType.Int, 4, 
                                           (status == null) ? 0 : status.Value));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        // COUNT yields a single int, so the cast holds; with no matching rows the
                        // value is 0, not null.
                        var count = (int) cmd.ExecuteScalar();

                        // Returning inside the using blocks still disposes the command and the
                        // connection.
                        return count;
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = String.Format("Error during UnattendedAgentDAL.CountAllByStatus({0}): ",
                                             status);

                throw WrapException(ex, errorMsg);
            }
        }

        /// <summary>
        /// Soft-deletes the row by setting MarkedAsDeleted and stamping MarkedAsDeletedDate with
        /// this server's current UTC time, so GetById, GetAllByStatus and CountAllByStatus stop
        /// seeing it while GetAllMarkedAsDeleted lists it. Calling it again on the same row still
        /// returns true and moves the date forward.
        /// </summary>
        public bool MarkAsDeleted(Guid id)
        {
            int result = 0;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    // Both columns are set in one statement, so the flag and its date change
                    // together.
                    string commandText = string.Format(@"UPDATE {0} SET 
                                                              MarkedAsDeleted=@MarkedAsDeleted 
                                                            , MarkedAsDeletedDate=@MarkedAsDeletedDate
                                                WHERE ID = @ID", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeleted", SqlDbType.Bit, 1, true));
                        cmd.Parameters.Add(Database.CreateParameter("MarkedAsDeletedDate", SqlDbType.DateTime, DateTime.UtcNow));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        result = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = String.Format("Error during UnattendedAgentDAL.MarkAsDeleted({0}): ", id);
                throw WrapException(ex, errorMsg);
            }

            return result == 1;
        }

        /// <summary>
        /// Passes each flagged row to consumeSingleEntityAction; the statement has no parameters,
        /// so the parameter trace has nothing to list.
        /// </summary>
        public void GetAllMarkedAsDeleted(Action<SafeDataReader> consumeSingleEntityAction)
        {
            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    // Selects the opposite flag value from the other queries, so a row can appear
                    // here or in GetAllByStatus with a null status, never in both.
                    string commandText = 
                        string.Format("SELECT * FROM {0} WHERE (MarkedAsDeleted = 1)", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        using (var dr = cmd.ExecuteReader())
                        using (var reader = new SafeDataReader(dr))
                            while (dr.Read())
                            {
                                consumeSingleEntityAction(reader);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex, "Error during UnattendedAgentDAL.GetAllMarkedAsDeleted(): ");
            }
        }

        /// <summary>
        /// Stores the given time in LastSeenDate as passed, with no conversion to UTC, unlike
        /// MarkAsDeleted which takes UtcNow itself; returns true when exactly one row with the ID
        /// was updated, flagged or not.
        /// </summary>
        public bool SetLastSeenDate(Guid id, DateTime dateTime)
        {
            int result = 0;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText = string.Format(@"UPDATE {0} SET LastSeenDate=@LastSeenDate WHERE ID = @ID",
                        TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        cmd.Parameters.Add(Database.CreateParameter("LastSeenDate", SqlDbType.DateTime, dateTime));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        result = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = String.Format("Error during UnattendedAgentDAL.SetLastSeenDate({0}): ",
                                             id);
                throw WrapException(ex, errorMsg);
            }

            return result == 1;
        }

        /// <summary>
        /// Records when and with whom the agent was last in a session; all three columns are
        /// written in one statement, so they describe the same session.
        /// </summary>
        public bool SetLastInSession(Guid id, DateTime dateTime, string techName, string userName)
        {
            int result = 0;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText =
                        string.Format(
                            @"UPDATE {0} SET LastInSessionDate=@LastInSessionDate, LastInSessionTechName=@LastInSessionTechName, LastInSessionUserName=@LastInSessionUserName WHERE ID = @ID",
                            TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        cmd.Parameters.Add(Database.CreateParameter("LastInSessionDate", SqlDbType.DateTime, dateTime));
                        // Both names are declared as NVarChar of length 128.
                        cmd.Parameters.Add(Database.CreateParameter("LastInSessionTechName", SqlDbType.NVarChar, 128, techName));
                        cmd.Parameters.Add(Database.CreateParameter("LastInSessionUserName", SqlDbType.NVarChar, 128, userName));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        result = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = String.Format("Error during UnattendedAgentDAL.SetLastInSession({0}): ",
                                             id);
                throw WrapException(ex, errorMsg);
            }

            return result == 1;
        }

        #region Private Methods

        /// <summary>
        /// Captures and logs a system exception before transforming it to an ApplicationException.
        /// </summary>
        /// <param name="exception">The system exception. Cannot be null.</param>
        /// <param name="messageFail">The error message to be attached to the exception. Cannot be null.</param>
        /// <returns>Returns the wrapped exception that should encapsulate the 'exception'</returns>
        private Exception WrapException(Exception exception, string messageFail)
        {
            // For messageFail "Error during UnattendedAgentDAL.GetAllMarkedAsDeleted(): " with
            // exception message "Timeout" and inner message "Wait", the text becomes "Error during
            // UnattendedAgentDAL.GetAllMarkedAsDeleted():  Exception: Timeout Inner Exception:
            // Wait", with two spaces because the prefix ends in one.
            string msgError = string.Format("{0} Exception: {1}", messageFail, exception.Message);

            // Only the first inner exception's message is added; deeper inner exceptions are not
            // in the logged text.
            if (exception.InnerException != null)
            {
                msgError = msgError + string.Format(" Inner Exception: {0}", exception.InnerException.Message);
            }

            // Persist the event to log
            _log.Error(msgError);

            // Persist to the event log as well
            EventLogger.Instance.LogWarning(msgError, EventLogger.EventId.CentralServer_DALError);

            // The transformed exception, not the original, becomes the inner exception, and the
            // ApplicationException's own message is messageFail alone, without the details logged
            // above.
            exception = Database.TransformException(exception);
            // Returned rather than thrown, so each caller writes throw WrapException(...) and the
            // throw sits in the caller's own catch block.
            return new ApplicationException(messageFail, exception);
        }

        #endregion
    }
}
