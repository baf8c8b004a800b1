/*
 * Creates and looks up the built-in admin account in two user tables of one database, the Central
 * Server table and the Mobile Gateway table. It also seeds a global host list owned by the Central
 * Server admin and a login preset in the current user's registry. IsAdminUserExists runs a COUNT
 * query against the Central Server table only, and TryReadDefaultAdminCredentials builds on it.
 * The connection-based CreateAdminUser runs check-then-insert steps in a fixed order, so a
 * repeated call adds only what is missing. The string overload opens a SQL Server Compact
 * connection and passes it on with "localhost" as the host.
 */
using System;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System.Net;
using System.Data;
using System.Data.SqlServerCe;
using Microsoft.Win32;
using TelneLor.Server.Common.Credentials;

namespace TelneLor.Server.Configuration.Tools.UserManagement
{
    using Database = TelneLor.Server.Common.Database;

    /// <summary>
    /// Has only static members, so instances carry no state.
    /// </summary>
    public class AdminUser
    {
        /// <summary>
        /// The fixed admin/admin pair returned by TryReadDefaultAdminCredentials. The inserts below
        /// use the same login name, and the same password goes into the registry preset.
        /// </summary>
        private static readonly NetworkCredential _defaultCredentials = new NetworkCredential("admin", "admin");

        /// <summary>
        /// Retrieves the credentials of default admin user.
        /// </summary>
        /// <param name="adminCredentials">Retrieved credentials.</param>
        /// <returns><c>true</c>, if default admin user exists in the Central Server, otherwise <c>false</c>.</returns>
        public static bool TryReadDefaultAdminCredentials(IDbConnection connection, out NetworkCredential adminCredentials, IDbTransaction transaction = null)
        {
            // Cleared first so the out value is null whenever the admin row is missing; the return
            // value is derived from it.
            adminCredentials = null;

            // The only test is whether the row exists. The stored hash is never compared with the
            // password in _defaultCredentials, so the fixed pair is returned even if the stored
            // password has changed.
            if (IsAdminUserExists(connection, transaction))
            {
                adminCredentials = _defaultCredentials;
            }

            return (adminCredentials != null);
        }

        #region Central Server
        /// <summary>
        /// Checks, if the admin user default credentials exists.
        /// </summary>
        /// <param name="connection">The connection object.</param>
        /// <param name="transaction">(optional) The transaction object.</param>
        /// <returns><c>true</c>, if admin user exists, otherwise <c>false</c>.</returns>
        public static bool IsAdminUserExists(IDbConnection connection, IDbTransaction transaction = null)
        {
            // Opens a closed connection itself, so callers may pass it in either state; a
            // connection opened here stays open for the caller.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            bool adminExists = false;

            //Check the central server database
            string sql = "SELECT COUNT(*) FROM [CentralServer_LicensedUsers] WHERE [ID]=@Id";

            // The optional transaction is passed on, so the query runs inside the caller's
            // transaction when one is given.
            using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
            {
                command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, CommonConstants.AdminUserIdCentralServer));
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // COUNT(*) yields one row; any nonzero count, such as 2 for a duplicate,
                        // counts as existing. If Read returns false the flag stays false.
                        adminExists = (reader.GetInt32(0) != 0);
                    }
                }
            }
            return adminExists;
        }

        /// <summary>
        /// Creates the admin user in the database with the given id. 
        /// </summary>
        /// <param name="connection">The connection object.</param>
        /// <param name="hostName">The host name.</param>
        /// <param name="port">The port.</param>
        /// <param name="logger">Logger object.</param>
        /// <param name="transaction">(optional) The transaction object.</param>
        public static void CreateAdminUser(IDbConnection connection, string hostName, string port, ISWLogger logger, IDbTransaction transaction = null)
        {
            // Opened here as well because the Mobile Gateway and host-list queries below use the
            // connection directly, not through IsAdminUserExists.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            //Check the database
            bool adminExists = IsAdminUserExists(connection, transaction);

            //Create the admin user if he does not exist
            string sql = string.Empty;
            // Each section inserts only when its own check finds nothing, so a rerun after a
            // partial failure fills in just the missing pieces. Without a transaction, rows
            // written before a failing step stay in place.
            if (!adminExists)
            {
                logger.Info("Creating admin user to Central Server");
                // IsAdmin is 1, LicenseType 0 and RequiredPasswordChange 0. The Mobile Gateway
                // insert below writes the same Hash and Salt bytes but has no LicenseType or
                // RequiredPasswordChange columns.
                sql = @"INSERT INTO [CentralServer_LicensedUsers] ([ID], [LoginName], [DisplayName], [CreationDate], [LastModified], [HashLastChanged], [IsAdmin], [LicenseType], [Enabled], [Description], [Hash], [Salt], [RequiredPasswordChange])
                                VALUES (@Id, 'admin', 'admin', GETDATE(), GETDATE(), GETDATE(), 1, 0, 1, 'DWDBCODE_OH0_81', 0x3CDF2DE5ACD8FA19F4888B2608A1E468788CFD34, 0xB3979BFF74061663D6C8D3C61A363A0B, 0)";

                using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
                {
                    command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, CommonConstants.AdminUserIdCentralServer));
                    command.ExecuteNonQuery();
                }
            }
            #endregion


            #region Mobile Gateway

            //Check the mobile gateway database
            adminExists = false;
            // This check is written inline instead of calling IsAdminUserExists, because that
            // helper reads only the Central Server table and uses a different admin id constant.
            sql = "SELECT COUNT(*) FROM [LicensedUsers] WHERE [ID]=@Id";
            using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
            {
                command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, CommonConstants.AdminUserIdMobileGateway));
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        adminExists = (reader.GetInt32(0) != 0);
                    }
                }
            }

            //Create the admin user if he does not exist
            if (!adminExists)
            {
                logger.Info("Creating admin user to the Mobile Gateway");
                sql = @"INSERT INTO [LicensedUsers] ([ID], [LoginName], [DisplayName], [CreationDate], [LastModified], [HashLastChanged], [IsAdmin], [Enabled], [Description], [Hash], [Salt])
                                VALUES (@Id, 'admin', 'admin', GETDATE(), GETDATE(), GETDATE(), 1, 1, 'DWDBCODE_OH0_82', 0x3CDF2DE5ACD8FA19F4888B2608A1E468788CFD34, 0xB3979BFF74061663D6C8D3C61A363A0B)";

                using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
                {
                    command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, CommonConstants.AdminUserIdMobileGateway));
                    command.ExecuteNonQuery();
                }
            }

            #endregion

            #region Host lists

            // Create the global host list // note: Central Server host list only
            bool globalListExistsInCentralServerDb = false;

            //Check the central server database
            sql = "SELECT COUNT(*) FROM [CentralServer_HostLists] WHERE [ListType] = 1 AND [ParentId] IS NULL AND [Owner] = @Id";

            // The global list is matched by ListType 1, no parent, and the Central Server admin as
            // owner. The insert uses a fixed literal ID, so a row with that ID but different
            // columns would not be found, and the insert would try the same ID again.
            using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
            {
                command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, CommonConstants.AdminUserIdCentralServer));
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        globalListExistsInCentralServerDb = (reader.GetInt32(0) != 0);
                    }
                }
            }

            if (!globalListExistsInCentralServerDb)
            {
                logger.Info("Creating global host list");
                // Create global host list
                sql = @"INSERT INTO [CentralServer_HostLists] ([ID], [ListType], [ParentId], [Name], [Owner]) VALUES ('20B23089-3086-4404-B22D-BA3D48E39033', 1, NULL, 'DWDBCODE_OH0_83', @Id)";
                using (IDbCommand command = Database.CreateCommand(sql, connection, transaction))
                {
                    command.Parameters.Add(Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, CommonConstants.AdminUserIdCentralServer));
                    command.ExecuteNonQuery();
                }
            }

            #endregion

            #region Preset passwords

            try
            {
                // OpenSubKey returns null when the key is missing, so the preset is written only
                // when the current Windows user has no such key. An existing key leaves it
                // untouched, whatever values it holds.
                using (RegistryKey userHive = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PresetsFunctionality.CurrentUserStorageLoginKey))
                {
                    if (userHive == null)
                    {
                        // The password comes from a delegate that returns the literal. The address
                        // and port come from the caller; through the string overload they are
                        // "localhost" and the given port.
                        PresetsFunctionality.StorePreset(
                             applicationKey: PresetsFunctionality.CurrentUserStorageLoginKey,
                             valueName: PresetsFunctionality.LastValidPreset,
                             adminUsername: "admin",
                             adminPasswordPlainText: () => { return "admin"; },
                             serverAddress: hostName,
                             serverPort: port,
                             userType: PresetsFunctionality.UserAuthenticationType.TypeCentralServer
                             );
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry and preset failures are logged and swallowed, so the database seeding
                // finished above still stands. Database exceptions above are not caught and reach
                // the caller.
                logger.WarnFormat("CreateAdminUser: Unable to store preset for current user due [{0}: {1}]", ex.GetType().FullName, ex.Message);
                logger.Debug("CreateAdminUser: Exception when trying to preset LastValidPreset", ex);
            }
            #endregion
        }

        /// <summary>
        /// Creates the admin user in the given database with the given port..
        /// </summary>
        /// <param name="targetDb">The target db.</param>
        /// <param name="port">The port.</param>
        public static void CreateAdminUser(string targetDb, string port, ISWLogger logger)
        {
            string connectionString = TelneLor.Server.Configuration.Tools.Database.DatabaseOperations.GetConnectionString(targetDb);

            // The using block disposes the connection after seeding. No transaction is passed on,
            // so each statement runs outside a transaction.
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                CreateAdminUser(connection, "localhost", port, logger);

                // Logged only when CreateAdminUser returns without an exception.
                logger.Info("Create Admin User");
            }
        }

    }
}
