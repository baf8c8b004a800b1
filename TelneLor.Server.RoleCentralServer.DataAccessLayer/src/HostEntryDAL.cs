/*
 * Reads and writes rows of the CentralServer_HostEntries table, where each row is keyed by HostId
 * and points to its folder through ParentId. Reads take a connection owned by the caller and pass
 * each matching row to a callback while the reader is still open, so the callback must copy what
 * it needs before it returns. Writes take a transaction owned by the caller and run on that
 * transaction's connection, so commit and rollback stay with the caller. Every public method
 * catches any failure, logs it and rethrows it as an ApplicationException through HandleException.
 * Copy chains a read inside the transaction with Insert to duplicate an entry under another
 * parent.
 */
using System;
using System.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public class HostEntryDAL : IHostEntryDAL
    {
        /// <summary>
        /// The name is spliced into each query with string.Format inside square brackets. Every
        /// query here formats only this constant, so no caller input reaches the SQL text.
        /// </summary>
        private const string TableName = "CentralServer_HostEntries";
        /// <summary>
        /// One logger per DAL instance. It receives the SQL text and parameter dumps at debug level
        /// and failure messages at error level.
        /// </summary>
        private readonly ISWLogger logger = new SWLogger();

        /// <summary>
        /// Runs the lookup with no transaction by passing null to the private overload. At most one
        /// row reaches consumeResults, and none when the id is unknown, so the only sign of a
        /// missing entry is that the callback was not invoked.
        /// </summary>
        public void GetByIdentity(IDbConnection connection, Guid hostEntryId, Action<IDataReader> consumeResults)
        {
            GetByIdentity(connection, null, hostEntryId, consumeResults);
        }

        /// <summary>
        /// Shared by the public lookup and by Copy. The transaction parameter lets Copy read
        /// through the same connection and transaction it then inserts with.
        /// </summary>
        private void GetByIdentity(IDbConnection connection, IDbTransaction transaction, Guid hostEntryId, Action<IDataReader> consumeResults)
        {
            try
            {
                const string query = "SELECT * " +
                                        "FROM [{0}] " +
                                        "WHERE HostId = @HostId";
                string sqlQueryText =
                    string.Format(query, TableName);

                logger.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    // Null is accepted here and leaves the command outside any transaction. A
                    // non-null transaction must belong to the connection the command was created
                    // on.
                    command.Transaction = transaction;
                    command.Parameters.Add(Database.CreateParameter("HostId", SqlDbType.UniqueIdentifier, hostEntryId));
                    logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Only the first row is read. Any further rows with the same HostId are
                        // ignored.
                        if (reader.Read())
                        {
                            // The reader is disposed right after the callback returns, so values
                            // must be copied out inside it, as Copy does.
                            consumeResults.Invoke(reader);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during getting HostEntry with HostId [{0}].",
                                                   hostEntryId);
                // HandleException always throws, so a failure here never returns normally to the
                // caller.
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Invokes consumeResults once per entry in the given folder, in whatever order the
        /// database returns them. An empty folder produces no calls.
        /// </summary>
        public void GetByParent(IDbConnection connection, Guid parentId, Action<IDataReader> consumeResults)
        {
            try
            {
                const string query = "SELECT * " +
                                        "FROM [{0}] " +
                                        "WHERE ParentId = @ParentId";
                string sqlQueryText =
                    string.Format(query, TableName);

                logger.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId));
                    logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Unlike GetByIdentity, every row is passed on. The callback receives the
                        // same reader object each time, advanced one row between calls.
                        while (reader.Read())
                        {
                            consumeResults.Invoke(reader);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during getting HostEntries by ParentId [{0}].",
                                                   parentId);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Reads the whole table with no filter and no transaction, passing each row to
        /// consumeResults in turn.
        /// </summary>
        public void GetAll(IDbConnection connection, Action<IDataReader> consumeResults)
        {
            try
            {
                const string query = "SELECT * " +
                                        "FROM [{0}]";
                string sqlQueryText =
                    string.Format(query, TableName);

                logger.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            consumeResults.Invoke(reader);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                const string messageFail = "Error during getting all HostEntries.";
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Removes every entry of one folder inside the caller's transaction. The affected count is
        /// not read, so a folder with no entries completes without any message.
        /// </summary>
        public void DeleteByParent(IDbTransaction transaction, Guid parentId)
        {
            try
            {
                const string query = "DELETE " +
                                        "FROM [{0}] " +
                                        "WHERE [ParentId] = @ParentId";
                string sqlQueryText =
                    string.Format(query, TableName);

                logger.DebugFormat("SQL query: {0}", sqlQueryText);

                // The command is bound to the transaction's own connection so the delete joins the
                // caller's unit of work and is undone if the caller rolls back.
                IDbConnection connection = transaction.Connection;

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    // ADO.NET providers such as SqlClient reject a command on a connection that
                    // has a pending local transaction unless its Transaction is set to that
                    // transaction.
                    command.Transaction = transaction;
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId));
                    logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during deleting HostEntries by ParentId [{0}].",
                                                   parentId);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Deletes a single entry by HostId inside the caller's transaction. A missing entry is
        /// logged as a warning rather than thrown.
        /// </summary>
        public void Delete(IDbTransaction transaction, Guid hostEntryId)
        {
            try
            {
                // The parameter here is named ID, not HostId, and the name passed to
                // CreateParameter below has to match it.
                const string query = "DELETE FROM [{0}] WHERE HostId = @ID";
                string sqlQueryText =
                    string.Format(query, TableName);

                logger.DebugFormat("SQL query: {0}", sqlQueryText);

                IDbConnection connection = transaction.Connection;

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Transaction = transaction;
                    command.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, hostEntryId));
                    logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    int hostEntriesCount = command.ExecuteNonQuery();

                    #region Log about affect count
                    // Zero affected rows means no entry had that id. For example, deleting the
                    // same HostId twice in one transaction logs the warning on the second call and
                    // returns normally.
                    if (hostEntriesCount == 0)
                    {
                        string message = string.Format("HostEntry with HostId [{0}] does not exist.", hostEntryId);
                        logger.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message,
                                                        EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                    else
                    {
                        string message = string.Format("HostEntry with HostId [{0}] has been deleted.", hostEntryId);
                        logger.Debug(message);
                        EventLogger.Instance.LogInfo(message,
                                                     EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                    #endregion
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during deleting HostEntry with HostId [{0}].",
                                                   hostEntryId);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Adds one entry inside the caller's transaction. The caller supplies the new HostId, and
        /// Copy passes a freshly generated one.
        /// </summary>
        public void Insert(IDbTransaction transaction, Guid hostEntryId, Guid parentId, string hostName,
                           string displayName, string ipAddress, int protocol, Guid? unattendedId)
        {
            try
            {
                // The column list and the VALUES list must stay aligned. Their placeholders are
                // filled by MapCommandParameters under matching names.
                const string query = "INSERT INTO [{0}] " +
                                                     @"([HostId], [ParentId], [HostName], [DisplayName], [IpAddress], [Protocol], [UnattendedId])
                                               VALUES (@HostId, @ParentId, @HostName, @DisplayName, @IpAddress, @Protocol, @UnattendedId)";
                string sqlQueryText = string.Format(query,
                                                    TableName);

                logger.DebugFormat("SQL query: {0}", sqlQueryText);

                IDbConnection connection = transaction.Connection;

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Transaction = transaction;
                    // Adds all seven parameters, including HostId, which the INSERT needs as the
                    // key value.
                    MapCommandParameters(hostEntryId, parentId, hostName, displayName, ipAddress, protocol, unattendedId,
                                         command);
                    logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    command.ExecuteNonQuery();

                    #region Log about affect count
                    // Logged once ExecuteNonQuery returns without throwing. The affected count is
                    // not read.
                    string message = string.Format("The HostEntry with HostId [{0}] has been created.",
                                                   hostEntryId);
                    logger.Debug(message);
                    EventLogger.Instance.LogInfo(message,
                                                 EventLogger.EventId.CentralRoleDataAccessErrors);
                    #endregion
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during insert HostEntry with HostId [{0}].",
                                                   hostEntryId);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Overwrites every column except HostId for the matching entry, including moving it to
        /// another folder through ParentId.
        /// </summary>
        public void Update(IDbTransaction transaction, Guid hostEntryId, Guid parentId, string hostName,
                           string displayName, string ipAddress, int protocol, Guid? unattendedId)
        {
            try
            {
                const string query = "UPDATE [{0}] " +
                                     @"SET [ParentId] = @ParentId, [HostName] = @HostName, [DisplayName] = @DisplayName, 
                                          [IpAddress] = @IpAddress, [Protocol] = @Protocol, [UnattendedId] = @UnattendedId
                                      WHERE [HostId] = @HostId";

                string sqlQueryText = string.Format(query,
                                                    TableName);

                logger.DebugFormat("SQL query: {0}", sqlQueryText);

                IDbConnection connection = transaction.Connection;

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Transaction = transaction;
                    // Shares the seven-parameter mapping with Insert. Here HostId feeds only the
                    // WHERE clause and the other six parameters feed SET.
                    MapCommandParameters(hostEntryId, parentId, hostName, displayName, ipAddress, protocol, unattendedId,
                                         command);
                    logger.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));
                    command.ExecuteNonQuery();

                    #region Log about affect count
                    // As in Insert, this message is written whatever the number of matched rows,
                    // including zero for an unknown HostId.
                    string message = string.Format("The HostEntry with HostId [{0}] has been updated.",
                                                   hostEntryId);
                    logger.Debug(message);
                    EventLogger.Instance.LogInfo(message, EventLogger.EventId.CentralRoleDataAccessErrors);
                    #endregion
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during update HostEntry with HostId [{0}].",
                                                   hostEntryId);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Duplicates one entry under parentId within one transaction by reading the source row and
        /// inserting a new row with a fresh HostId. For example, copying entry A into folder P
        /// leaves A unchanged and adds a row with a new HostId, ParentId P, and A's host name,
        /// display name, address, protocol and UnattendedId.
        /// </summary>
        public void Copy(IDbTransaction transaction, Guid hostEntryId, Guid parentId)
        {
            try
            {
                // These defaults are only overwritten when the source entry exists; a missing
                // source is reported instead of being copied.
                bool found = false;
                string displayName = string.Empty;
                string hostName = string.Empty;
                string ipAddress = string.Empty;
                int protocol = 0;
                Guid? unattendedId = null;

                // The read runs through transaction.Connection with the command's Transaction set.
                GetByIdentity(transaction.Connection, transaction, hostEntryId,
                              reader =>
                              {
                                  // Set only from inside the callback, so the flag stays false
                                  // when GetByIdentity finds no row and skips the callback.
                                  found = true;
                                  // GetString and GetInt32 throw on a database NULL in these
                                  // columns. Only UnattendedId is checked with IsDBNull and mapped
                                  // to a null Guid?.
                                  displayName = reader.GetString(reader.GetOrdinal("DisplayName"));
                                  hostName = reader.GetString(reader.GetOrdinal("HostName"));
                                  ipAddress = reader.GetString(reader.GetOrdinal("IpAddress"));
                                  protocol = reader.GetInt32(reader.GetOrdinal("Protocol"));
                                  unattendedId = reader.IsDBNull(reader.GetOrdinal("UnattendedId"))
                                                     ? (Guid?) null
                                                     : reader.GetGuid(reader.GetOrdinal("UnattendedId"));
                              });

                if (!found)
                {
                    // This throw lands in the catch below, which logs it and rethrows it wrapped
                    // in another ApplicationException carrying the copy message.
                    throw new ApplicationException(string.Format("HostEntry with HostId [{0}] does not exist.", hostEntryId));
                }

                // Runs on the same transaction as the read, so the copy commits or rolls back
                // together with the caller's other work.
                Insert(transaction, Guid.NewGuid(), parentId, hostName, displayName, ipAddress, protocol, unattendedId);
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during copy HostEntry with HostId [{0}] to parent HostEntry with HostId [{1}].",
                                                   hostEntryId, parentId);
                // A failure in GetByIdentity or Insert is already wrapped by that method's own
                // HandleException. It arrives here as an ApplicationException and is wrapped a
                // second time.
                HandleException(exception, messageFail);
            }
        }

        #region Helpers
        /// <summary>
        /// Builds the log text from the caller's message, the exception message and one level of
        /// inner exception, logs it, then always throws. For example, "Error during getting all
        /// HostEntries." with the exception message "Timeout expired" becomes "Error during getting
        /// all HostEntries. Exception: Timeout expired".
        /// </summary>
        private void HandleException(Exception exception, string messageFail)
        {
            string message = string.Format("{0} Exception: {1}", messageFail, exception.Message);
            if (exception.InnerException != null)
            {
                message += string.Format(" Inner Exception: {0}", exception.InnerException.Message);
            }
            logger.Error(message);
            EventLogger.Instance.LogWarning(message, EventLogger.EventId.CentralRoleSQLErrors);
            // The thrown exception carries only messageFail. The detailed text goes to the logs,
            // and the original exception is kept as InnerException.
            throw new ApplicationException(messageFail, exception);
        }

        /// <summary>
        /// The parameter names match the @ placeholders in both the INSERT and the UPDATE text.
        /// Renaming either side would leave a placeholder with no value.
        /// </summary>
        private void MapCommandParameters(Guid hostEntryId, Guid parentId, string hostName, string displayName,
                                          string ipAddress, int protocol, Guid? unattendedId, IDbCommand command)
        {
            command.Parameters.Add(Database.CreateParameter("HostId", SqlDbType.UniqueIdentifier, hostEntryId));
            command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId));
            command.Parameters.Add(Database.CreateParameter("HostName", SqlDbType.NVarChar, hostName));
            command.Parameters.Add(Database.CreateParameter("DisplayName", SqlDbType.NVarChar, displayName));
            command.Parameters.Add(Database.CreateParameter("IpAddress", SqlDbType.NVarChar, ipAddress));
            command.Parameters.Add(Database.CreateParameter("Protocol", SqlDbType.Int, 4, protocol));
            command.Parameters.Add(Database.CreateParameter("UnattendedId", SqlDbType.UniqueIdentifier, unattendedId));
        }
        #endregion

    }
}
