/*
 * Creates and looks up a built-in non-admin "user" account in the same two user tables that
 * AdminUser fills, plus a personal host list owned by that account in the Central Server host-list
 * table. Unlike AdminUser, the ids are fixed GUID literals inside the SQL text rather than
 * parameters, and no registry preset is written. Create checks each table before inserting, in a
 * fixed order, so repeated calls add only what is missing.
 */
using System.Data;
using System.Data.SqlServerCe;
using System.Net;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.Tools.UserManagement
{
    using Database = TelneLor.Server.Common.Database;

    public static class ConsoleUser
    {
        /// <summary>
        /// The fixed user/user pair, returned when the Central Server row exists. The password is
        /// not checked against the stored hash.
        /// </summary>
        private static readonly NetworkCredential _defaultConsoleUserCredentials = new NetworkCredential("user", "user");

        /// <summary>
        /// Retrieves the credentials of default console user.
        /// </summary>
        /// <param name="userCredential">Retrieved credentials.</param>
        /// <returns><c>true</c>, if default console user exists in the Central Server, otherwise <c>false</c>.</returns>
        public static bool TryReadDefaultConsoleUserCredentials(IDbConnection connection, out NetworkCredential userCredential, IDbTransaction transaction = null)
        {
            // Stays null unless the row is found, and the return value mirrors that.
            userCredential = null;
            if (IsConsoleUserExists(connection, transaction))
            {
                userCredential = _defaultConsoleUserCredentials;
            }

            return (userCredential != null);
        }

        #region Central Server
        /// <summary>
        /// Checks, if the console user default credentials exists.
        /// </summary>
        /// <param name="connection">The connection object.</param>
        /// <param name="transaction">The transaction object.</param>
        /// <returns><c>true</c>, if console user exists while <c>false</c> otherwise.</returns>
        public static bool IsConsoleUserExists(IDbConnection connection, IDbTransaction transaction = null)
        {
            // Opens a closed connection and leaves it open for the caller.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            bool userExists = false;

            //Check the central server database
            string sql = "SELECT COUNT(*) FROM [CentralServer_LicensedUsers] WHERE [ID]='e9d71470-99ad-4374-9c18-0ed82090e757'";

            // The id is a literal in the SQL text. It must match the ID written by the Central
            // Server insert in Create and the Owner of the personal host list, or the checks would
            // never find the inserted rows.
            using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
            {
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Any nonzero count means the row is present; a false Read leaves the flag
                        // false.
                        userExists = (reader.GetInt32(0) != 0);
                    }
                }
            }
            return userExists;
        }

        /// <summary>
        /// Creates the console user.
        /// </summary>
        /// <param name="logger">Logger object.</param>
        public static void Create(IDbConnection connection, string hostName, string port, ISWLogger logger, IDbTransaction transaction = null)
        {
            // Opened here too, since the Mobile Gateway and host-list queries use the connection
            // directly.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            //Check the database
            bool userExists = IsConsoleUserExists(connection, transaction);

            string sql = string.Empty;
            if (!userExists)
            {
                logger.Info("Creating build-in user in the Central Server");
                // Unlike the admin insert, IsAdmin is 0 and LicenseType is 1. The Mobile Gateway
                // insert below writes the same Hash and Salt bytes.
                sql = @"INSERT INTO [CentralServer_LicensedUsers] ([ID], [LoginName], [DisplayName], [CreationDate], [LastModified], [HashLastChanged], [IsAdmin], [LicenseType], [Enabled], [Description], [Hash], [Salt], [RequiredPasswordChange])
                                VALUES ('e9d71470-99ad-4374-9c18-0ed82090e757', 'user', 'user', GETDATE(), GETDATE(), GETDATE(), 0, 1, 1, 'DWDBCODE_OH0_84', 0xDDF69764D96D3BFA7A738BD254CFC9B166F6A8CD, 0x0CBFBFAB979B0D8BEFB6993D03A6C1F3, 0)";

                using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }
            #endregion


            #region Mobile Gateway

            //Check the mobile gateway database
            userExists = false;
            // The Mobile Gateway row uses a different GUID from the Central Server row; the check
            // and the insert below must use the same literal.
            sql = "SELECT COUNT(*) FROM [LicensedUsers] WHERE [ID]='68A5F7C0-0096-4B79-B55E-BB2107B6F033'";
            using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
            {
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        userExists = (reader.GetInt32(0) != 0);
                    }
                }
            }

            //Create the user if he does not exist
            if (!userExists)
            {
                logger.Info("Creating build-in user in the Mobile Gateway");
                sql = @"INSERT INTO [LicensedUsers] ([ID], [LoginName], [DisplayName], [CreationDate], [LastModified], [HashLastChanged], [IsAdmin], [Enabled], [Description], [Hash], [Salt])
                                VALUES ('68A5F7C0-0096-4B79-B55E-BB2107B6F033', 'user', 'user', GETDATE(), GETDATE(), GETDATE(), 0, 1, 'DWDBCODE_OH0_85', 0xDDF69764D96D3BFA7A738BD254CFC9B166F6A8CD, 0x0CBFBFAB979B0D8BEFB6993D03A6C1F3)";

                using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }

            #endregion



            #region Host lists

            //CS host list

            //Check the database
            bool listExists = false;

            //Check the central server database

            sql = "SELECT COUNT(*) FROM [CentralServer_HostLists] WHERE [ListType] = 0 AND [ParentId] IS NULL AND [Owner] = 'e9d71470-99ad-4374-9c18-0ed82090e757'";

            // The personal list is matched by ListType 0, no parent, and the console user's
            // Central Server id as owner, the same id inserted above. The list's own ID is a fixed
            // literal.
            using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
            {
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        listExists = (reader.GetInt32(0) != 0);
                    }
                }
            }

            //Create the console-user host list
            if (!listExists)
            {
                // Exceptions from earlier commands propagate out of Create, so this step is
                // reached only after every earlier check and insert has succeeded.
                logger.Info("Creating personal host list");
                sql = @"INSERT INTO [CentralServer_HostLists] ([ID], [ListType], [ParentId], [Name], [Owner]) VALUES ('82cf7f93-8484-4d8a-95cb-074677a8c7c4', 0, NULL, 'DWDBCODE_OH0_86', 'e9d71470-99ad-4374-9c18-0ed82090e757')";
                using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
                {
                    command.ExecuteNonQuery();
                }
            }


            #endregion
        }
    }
}
