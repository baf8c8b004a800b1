/*
 * Stores unattended agent approval tickets in CentralServer_UnattendedAgentApprovalTickets, where
 * a ticket is inserted with its ID as its only column value. Create inserts a ticket, GetById
 * hands the matching row to a callback, and Delete removes it. Each method opens its own
 * connection, logs its SQL, parameters and result at debug level, and sends failures through
 * WrapException, which logs and throws. Create and Delete report success only when exactly one row
 * was affected, not when the count is merely nonzero.
 */
using System;
using System.Data;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using Csla.Data;
using TelneLor.Server.Common;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public class UnattendedAgentApprovalTicketDAL : IUnattendedAgentApprovalTicketDAL
    {
        #region IUnattendedAgentApprovalTicketDAL implementation
        /// <summary>
        /// One logger per instance, shared by all methods for debug output and by WrapException for
        /// errors.
        /// </summary>
        private readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Spliced into each query with string.Format; the ticket ID itself always travels as a
        /// parameter.
        /// </summary>
        private const string TableName = "CentralServer_UnattendedAgentApprovalTickets";

        /// <summary>
        /// Returns true only when exactly one row was inserted; a database error throws through
        /// WrapException instead of returning false.
        /// </summary>
        public bool Create(Guid id)
        {
            var createSuccess = false;

            try
            {
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();

                    var sqlInsert = string.Format(@"INSERT INTO {0} (ID) 
                                                   VALUES (@ID)", TableName);

                    _log.DebugFormat("SQL query: {0}", sqlInsert);
                    using (var command = Database.CreateCommand(sqlInsert, connection))
                    {

                        command.Parameters.Add(Database.CreateParameter<Guid>("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        var result = command.ExecuteNonQuery();
                        _log.DebugFormat("SQL result: {0}", result);

                        createSuccess = (result == 1);
                    }
                }
            }
            catch (Exception e)
            {
                WrapException(e, string.Format("Error during UnattendedAgentApprovalTicketDAL.Create({0}): ", id));
            }

            return createSuccess;
        }

        /// <summary>
        /// Calls consumeAction at most once, on the first row with this ID, while the reader is
        /// still open. An unknown ID produces no call and no error, and an exception from the
        /// callback is wrapped like a database error.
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

                        using (var reader = command.ExecuteReader())
                        {
                            using (var safeDataReader = new SafeDataReader(reader))
                            {
                                if (reader.Read())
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

                var messageFail = String.Format("Error during UnattendedAgentApprovalTicketDAL.GetByID({0})", id);
                WrapException(e, messageFail);
            }
        }

        /// <summary>
        /// Returns true only when exactly one row was deleted, so an unknown ID gives false.
        /// Database errors throw instead, because WrapException never returns.
        /// </summary>
        public bool Delete(Guid id)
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
                WrapException(e, string.Format("Error during UnattendedAgentApprovalTicketDAL.Delete({0}): ", id));
            }

            return (result == 1);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Always throws. It logs messageFail with the exception message and at most one inner
        /// message as an error and as an event-log warning under this DAL's own event ID. It then
        /// throws an ApplicationException with messageFail as its message and the
        /// Database.TransformException result as its inner exception.
        /// </summary>
        private void WrapException(Exception exception, string messageFail)
        {
            var log = String.Format("{0} Exception: {1}", messageFail, exception.Message);
            if (exception.InnerException != null)
                log += String.Format(" Inner Exception: {0}", exception.InnerException.Message);
            _log.Error(log);
            EventLogger.Instance.LogWarning(log, EventLogger.EventId.UnattendedAgentApprovalTicketDALException);
            exception = Database.TransformException(exception);
            throw new ApplicationException(messageFail, exception);
        }
        #endregion
    }
}
