/*
 * Manages the folder tree stored in CentralServer_HostLists, where each row has an ID, a Name, a
 * ListType, an Owner and a ParentId that is NULL for a root folder. Writes run on a transaction
 * owned by the caller and log a warning, rather than failing, when no row was affected. Reads take
 * a connection owned by the caller and pass rows, or dictionaries built from several queries, to a
 * callback. HostListRoot_Fetch chains HostListRootId_Fetch and HostList_Fetch to reach the root of
 * one owner's list. HostFolderList_Fetch and GetHostsCount join the folder table with
 * CentralServer_HostEntries to count subfolders and hosts, and any failure is logged and rethrown
 * as an ApplicationException by HandleException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public class HostListsDAL : IHostListsDAL
    {
        /// <summary>
        /// A logger per instance, used for SQL text at debug level and for outcome and failure
        /// messages.
        /// </summary>
        private readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Deletes one folder row by ID inside the caller's transaction. The statement itself
        /// removes only that row and issues nothing for its subfolders or host entries.
        /// </summary>
        public void HostList_Delete(IDbTransaction transaction, Guid id)
        {
            try
            {
                string sqlQueryText = "DELETE FROM [CentralServer_HostLists] WHERE [ID] = @Id";
                log.DebugFormat("SQL query: {0}", sqlQueryText);

                IDbConnection connection = transaction.Connection;
                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    // ADO.NET providers such as SqlClient reject a command on a connection that
                    // has a pending local transaction unless its Transaction is set to that
                    // transaction.
                    command.Transaction = transaction;
                    command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, id));

                    int rowsDeletedCount = command.ExecuteNonQuery();

                    // Zero affected rows means no folder had that ID. This is logged as a warning
                    // and the method returns normally.
                    if (rowsDeletedCount == 0)
                    {
                        string message = string.Format("Deleting folder with ID [{0}] failed. The folder does not exist.", id);
                        log.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message, EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                    else
                    {
                        string message = string.Format("Deleting folder with ID [{0}] has been successfull.", id);
                        log.Debug(message);
                        EventLogger.Instance.LogInfo(message, EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during deleting folder for Id '{0}' from the Central Server.", id);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Overwrites the name, parent, list type and owner of one folder. Passing Guid.Empty as
        /// parentId stores a NULL parent, which is the root marker.
        /// </summary>
        public void HostList_Update(IDbTransaction transaction, Guid id, Guid parentId, string folderName, int listType, Guid owner)
        {
            try
            {
                string sqlQueryText = "UPDATE [CentralServer_HostLists]\r\nSET [Name] = @Name, \r\n    [ParentId] = @ParentId, \r\n    [ListType] = @ListType, \r\n    [Owner] = @Owner\r\nWHERE [Id] = @Id";

                log.DebugFormat("SQL query: {0}", sqlQueryText);

                IDbConnection connection = transaction.Connection;
                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Transaction = transaction;
                    command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, id));
                    command.Parameters.Add(Database.CreateParameter("Name", SqlDbType.NVarChar, folderName));
                    // Guid.Empty is stored as NULL, the value that the root queries test with IS
                    // NULL. An equality test in SQL cannot match such rows.
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId == Guid.Empty ? (Guid?) null : parentId));
                    command.Parameters.Add(Database.CreateParameter("ListType", SqlDbType.Int, 4, listType));
                    command.Parameters.Add(Database.CreateParameter("Owner", SqlDbType.UniqueIdentifier, owner));

                    int rowsDeletedCount = command.ExecuteNonQuery();

                    // When no row matches the ID, zero rows are affected. A warning is logged and
                    // the caller's transaction carries on.
                    if (rowsDeletedCount == 0)
                    {
                        string message = string.Format("Updating folder with ID [{0}] failed.", id);
                        log.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message, EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                    else
                    {
                        string message = string.Format("Updating folder with ID [{0}] has been successfull.", id);
                        log.Debug(message);
                        EventLogger.Instance.LogInfo(message, EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during updating folder for Id '{0}' to the Central Server.", id);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Returns true when the owner has no root folder of this type yet, meaning a new root may
        /// be inserted. For example, one existing root for type 1 and this owner gives a count of 1
        /// and a result of false.
        /// </summary>
        public bool HostList_InsertValidation(IDbConnection connection, int type, Guid owner)
        {
            try
            {
                // Only rows with a NULL ParentId are counted, so subfolders of the same type and
                // owner do not block a new root.
                string sqlQueryText = "SELECT COUNT(*) FROM [CentralServer_HostLists] WHERE [ListType] = @ListType AND [Owner] = @Owner AND [ParentId] IS NULL";

                log.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ListType", SqlDbType.Int, 4, type));
                    command.Parameters.Add(Database.CreateParameter("Owner", SqlDbType.UniqueIdentifier, owner));

                    // SQL Server returns COUNT(*) as an int, which ExecuteScalar boxes, so the
                    // direct cast applies.
                    int cnt = (int)command.ExecuteScalar();

                    return cnt == 0;
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during inserting validation for existence root for ListType '{0}' and Owner '{1}' in the Central Server.", type, owner);
                HandleException(exception, messageFail);
            }

            return false;
        }

        /// <summary>
        /// Adds one folder inside the caller's transaction under an ID the caller chooses. A
        /// Guid.Empty parentId creates a root, and callers can check for an existing root first
        /// with HostList_InsertValidation.
        /// </summary>
        public void HostList_Insert(IDbTransaction transaction, Guid id, Guid parentId, string folderName, int listType, Guid owner)
        {
            try
            {
                string sqlQueryText = "INSERT INTO [CentralServer_HostLists]([ID], [Name], [ParentId], [ListType], [Owner]) \r\n                                 VALUES(@Id, @Name, @ParentId, @ListType, @Owner)";
                log.DebugFormat("SQL query: {0}", sqlQueryText);

                IDbConnection connection = transaction.Connection;
                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Transaction = transaction;
                    command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, id));
                    command.Parameters.Add(Database.CreateParameter("Name", SqlDbType.NVarChar, folderName));
                    // Uses the same Guid.Empty-to-NULL mapping as HostList_Update, so roots
                    // inserted here are found by the IS NULL queries.
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId == Guid.Empty ? (Guid?) null : parentId));
                    command.Parameters.Add(Database.CreateParameter("ListType", SqlDbType.Int, 4, listType));
                    command.Parameters.Add(Database.CreateParameter("Owner", SqlDbType.UniqueIdentifier, owner));

                    int rowsDeletedCount = command.ExecuteNonQuery();

                    // Zero affected rows is logged as a failure warning. No exception is raised
                    // for it.
                    if (rowsDeletedCount == 0)
                    {
                        string message = string.Format("Inserting folder with ID [{0}], Name [{1}] failed.", id, folderName);
                        log.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message, EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                    else
                    {
                        string message = string.Format("Inserting folder with ID [{0}], Name [{1}] has been successfull.", id, folderName);
                        log.Debug(message);
                        EventLogger.Instance.LogInfo(message, EventLogger.EventId.CentralRoleDataAccessErrors);
                    }
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during inserting folder for Id '{0}', FolderName '{1}' to the Central Server.", id, folderName);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Gathers, for the children of parentId, their IDs with names, the number of subfolders
        /// each holds and the number of host entries each holds. It does this with three queries on
        /// the same connection, then passes all three dictionaries to readerMethod in one call.
        /// </summary>
        public void HostFolderList_Fetch(IDbConnection connection, Guid parentId, Action<Dictionary<Guid, string>, Dictionary<Guid, int>, Dictionary<Guid, int>> readerMethod)
        {
            try
            {
                var folderResult = new Dictionary<Guid, string>();
                var folderChildrenCount = new Dictionary<Guid, int>();
                var hostsCount = new Dictionary<Guid, int>();

                #region SQL Folders
                // Equality with @ParentId cannot match NULL, so root folders are never listed as
                // anyone's children.
                string sqlQueryText = "SELECT [ID], [Name] FROM [CentralServer_HostLists] WHERE [ParentId] = @ParentId ORDER BY [Name]";

                log.DebugFormat("SQL query: {0}", sqlQueryText);
                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            folderResult.Add(reader.GetGuid(0), reader.GetString(1));
                    }
                }
                #endregion

                #region SQL FolderChildrenCount
                // A self-join that counts, for each child C of parentId, the rows whose ParentId
                // is C. For example, children A and B, where A holds two subfolders and B none,
                // give {A: 2}; B has no key rather than 0, so readers must treat a missing key as
                // zero.
                sqlQueryText = "SELECT child.[ParentId], COUNT(*) \r\n  FROM [CentralServer_HostLists] as child\r\n  INNER JOIN [CentralServer_HostLists] as parent ON parent.[ID] = child.[ParentId]\r\n  WHERE parent.[ParentId] = @ParentId\r\n  GROUP BY child.[ParentId]";

                log.DebugFormat("SQL query: {0}", sqlQueryText);
                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            folderChildrenCount.Add(reader.GetGuid(0), reader.GetInt32(1));
                    }                        
                }
                #endregion

                #region SQL Hosts Count
                // Counts host entries per child folder of parentId. For example, if B holds three
                // entries and A none, hostsCount is {B: 3} and has no key for A.
                sqlQueryText = "SELECT [CentralServer_HostEntries].[ParentId], COUNT(*) \r\n  FROM [CentralServer_HostEntries] \r\n  INNER JOIN [CentralServer_HostLists] ON [CentralServer_HostLists].[ID] = [CentralServer_HostEntries].[ParentID]\r\n  WHERE [CentralServer_HostLists].[ParentId] = @ParentId\r\n  GROUP BY [CentralServer_HostEntries].[ParentId]";

                log.DebugFormat("SQL query: {0}", sqlQueryText);
                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            hostsCount.Add(reader.GetGuid(0), reader.GetInt32(1));
                    }                        
                }
                #endregion

                // Invoked only after all three readers are disposed, so the callback is free to
                // run its own commands on the connection.
                readerMethod.Invoke(folderResult, folderChildrenCount, hostsCount);
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during fetching host folder list for ParentId '{0}' from the Central Server.", parentId);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Returns Guid.Empty when nothing matches. The query filters on ParentId IS NULL,
        /// so child folders that share the type and owner are not returned.
        /// </summary>
        public Guid HostListRootId_Fetch(IDbConnection connection, int listType, Guid owner)
        {
            var id = Guid.Empty;

            try
            {
                string sqlQueryText = "SELECT [ID] FROM [CentralServer_HostLists] WHERE [ListType] = @ListType AND Owner = @Owner AND [ParentId] IS NULL";

                log.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ListType", SqlDbType.Int, 4, listType));
                    command.Parameters.Add(Database.CreateParameter("Owner", SqlDbType.UniqueIdentifier, owner));

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // If several roots share this type and owner, only the first row returned
                        // is used.
                        if (reader.Read())
                        {
                            id = reader.GetGuid(0);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during fetching host root id information for ListType '{0}' and Owner '{1}' from the Central Server.", listType, owner);
                HandleException(exception, messageFail);
            }

            return id;
        }

        /// <summary>
        /// Looks up the owner's root ID, then reads that folder's row, passing the ID on unchanged
        /// even when it is Guid.Empty. A failure inside either call is already wrapped once and is
        /// wrapped again here.
        /// </summary>
        public void HostListRoot_Fetch(IDbConnection connection, int listType, Guid owner, Action<IDataReader> readerMethod)
        {
            try
            {
                Guid id = HostListRootId_Fetch(connection, listType, owner);

                HostList_Fetch(connection, id, readerMethod);
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during fetching host root information for ListType '{0}' and Owner '{1}' from the Central Server.", listType, owner);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Passes the single folder row with this ID to readerMethod with columns in the order ID,
        /// Name, ParentId, ListType, Owner, so readers can use ordinals 0 to 4. When no row
        /// matches, there is no callback.
        /// </summary>
        public void HostList_Fetch(IDbConnection connection, Guid id, Action<IDataReader> readerMethod)
        {
            try
            {
                string sqlQueryText = "SELECT [ID], [Name], [ParentId], [ListType], [Owner] FROM [CentralServer_HostLists] WHERE [ID] = @Id";

                log.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, id));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            readerMethod.Invoke(reader);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during fetching host list information for Id '{0}' from the Central Server.", id);
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Reads every folder of every owner and list type with the same five columns, making one
        /// callback per row.
        /// </summary>
        public void HostListAll_Fetch(IDbConnection connection, Action<IDataReader> readerMethod)
        {
            try
            {
                string sqlQueryText = "SELECT [ID], [Name], [ParentId], [ListType], [Owner] FROM [CentralServer_HostLists]";

                log.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            readerMethod.Invoke(reader);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                const string messageFail = "Error during fetching all host list information from the Central Server.";
                HandleException(exception, messageFail);
            }
        }

        /// <summary>
        /// Returns the IDs of direct children only, so deeper descendants need repeated calls with
        /// each returned ID. The list is filled completely while the reader is open and returned
        /// after it is disposed.
        /// </summary>
        public IEnumerable<Guid> HostList_GetChildrenIds(IDbConnection connection, Guid parentId)
        {
            var result = new List<Guid>();

            try
            {
                string sqlQueryText = "SELECT [ID] FROM [CentralServer_HostLists] WHERE [ParentId] = @ParentId";

                log.DebugFormat("SQL query: {0}", sqlQueryText);

                using (IDbCommand command = Database.CreateCommand(sqlQueryText, connection))
                {
                    command.Parameters.Add(Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, parentId));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            result.Add(reader.GetGuid(0));
                    }                        
                }
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error during getting children for ParentId '{0}' from the Central Server.", parentId);
                HandleException(exception, messageFail);
            }

            return result;
        }

        /// <summary>
        /// Unlike the other methods, opens and disposes its own connection instead of taking the
        /// caller's. It counts host entries in every folder whose Owner is userId, whatever that
        /// folder's depth in the tree. For example, owned folders A with two entries and B with
        /// three give 5.
        /// </summary>
        public int GetHostsCount(Guid userId)
        {
            int result = 0;
            try
            {
                // The using block closes this connection even when the query throws, before
                // HandleException runs.
                using (IDbConnection conn = Database.CreateConnection())
                {
                    conn.Open();
                    string sqlQueryText =
                        @"
                        SELECT
                            COUNT(*) AS NumHosts
                        FROM            CentralServer_HostLists AS hl
                            INNER JOIN  CentralServer_HostEntries AS hle ON (hle.ParentId = hl.ID)
                        WHERE (hl.Owner = @UserId)";

                    log.DebugFormat("SQL query: {0}", sqlQueryText);

                    using (IDbCommand command = Database.CreateCommand(sqlQueryText, conn))
                    {
                        command.Parameters.Add(Database.CreateParameter("UserId", SqlDbType.UniqueIdentifier, userId));

                        // COUNT(*) returns one row even when nothing matches, so a user with no
                        // hosts gets 0 rather than null.
                        result = (int) command.ExecuteScalar();
                    }
                }               
            }
            catch (Exception exception)
            {
                string messageFail = string.Format("Error calculating total number of hosts in host list for user ID = [{0}]", userId.ToString());
                HandleException(exception, messageFail);
            }

            return result;
        }

        /// <summary>
        /// Logs and rethrows like the helper in HostEntryDAL, except that failures here are
        /// reported under CentralRoleDataAccessErrors. It always throws, so the statements after
        /// each catch block run only when the try completed.
        /// </summary>
        private void HandleException(Exception exception, string messageFail)
        {
            string message = string.Format("{0} Exception: {1}", messageFail, exception.Message);
            if (exception.InnerException != null)
            {
                message += string.Format(" Inner Exception: {0}", exception.InnerException.Message);
            }
            log.Error(message);
            EventLogger.Instance.LogWarning(message, EventLogger.EventId.CentralRoleDataAccessErrors);
            throw new ApplicationException(messageFail, exception);
        }
    }
}
