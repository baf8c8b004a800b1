/*
 * Writes and reads the enabled state of server roles in the RoleConfiguration table through SQL
 * Server Compact. One overload of SetRoleStatus opens its own connection from a database name. The
 * others work on a caller's connection and optional transaction, and they open that connection if
 * it is not already open. SetRoleStatus replaces a role's row by deleting it and then inserting a
 * new one. SaveRoleStatus only updates a row that already exists. SaveRoleConfiguration applies
 * SaveRoleStatus to three roles in turn on one connection.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using TelneLor.Server.Common;
using TelneLor.Server.Configuration.Tools.Database;
using TelneLor.Server.Common.RoleConfiguration;

namespace TelneLor.Server.Configuration.Tools.Configuration
{
    public class RoleConfiguration
    {
        /// <summary>
        /// The role is keyed by its Type.FullName. The delete and the insert run on this method's
        /// own connection with no transaction.
        /// </summary>
        public static void SetRoleStatus(Type role, string database, bool enable)
        {
            string connectionString = DatabaseOperations.GetConnectionString(database);
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                // Deleting first means that a repeated call replaces the role's row instead of
                // adding a second one.
                string sql = string.Format("DELETE FROM [{0}] WHERE [{1}] = @{1}", "RoleConfiguration", "Role");
                using (var command = new SqlCeCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("Role", role.FullName);
                    command.ExecuteNonQuery();
                }

                sql = string.Format("INSERT INTO [{0}] ([{1}], [{2}]) VALUES (@{1}, @{2})", "RoleConfiguration", "Role", "Status");
                using (var command = new SqlCeCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("Role", role.FullName);
                    command.Parameters.AddWithValue("Status", enable);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same delete-then-insert as the Type overload, but keyed by a caller-supplied type name.
        /// Both commands join the caller's transaction when one is given.
        /// </summary>
        public static void SetRoleStatus(IDbConnection connection, string typeName, bool enable, IDbTransaction transaction = null)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();

            var currentDb = "RoleConfiguration";

            string sql = string.Format("DELETE FROM [{0}] WHERE [{1}] = @{1}", currentDb, "Role");

            // The cast throws InvalidCastException if the created command is not a SqlCeCommand.
            using (var command = (SqlCeCommand)TelneLor.Server.Common.Database.CreateCommand(sql, connection, transaction))
            {
                command.Parameters.AddWithValue("Role", typeName);
                command.ExecuteNonQuery();
            }

            sql = string.Format("INSERT INTO [{0}] ([{1}], [{2}]) VALUES (@{1}, @{2})", currentDb, "Role", "Status");

            using (var command = (SqlCeCommand)TelneLor.Server.Common.Database.CreateCommand(sql, connection, transaction))
            {
                command.Parameters.AddWithValue("Role", typeName);
                command.Parameters.AddWithValue("Status", enable);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// An UPDATE only, so a role with no existing row is left unchanged and no error is raised.
        /// </summary>
        public static void SaveRoleStatus(IDbConnection connection, ComponentConfigurationData componentConfigurationData, IDbTransaction transaction = null)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            var sql = string.Format("UPDATE [{0}] SET [{1}] = @{1}, [{2}] = @{2} WHERE [{3}] = @{3}", "RoleConfiguration", "Status", "IsInitialized", "Role");

            using (var command = (SqlCeCommand)TelneLor.Server.Common.Database.CreateCommand(sql, connection, transaction))
            {
                command.Parameters.AddWithValue("Status", componentConfigurationData.IsEnabled);
                // Enabling a role also marks it initialized. For example, IsEnabled true with
                // IsInitialized false stores true, and false with false stores false.
                command.Parameters.AddWithValue("IsInitialized", componentConfigurationData.IsEnabled || componentConfigurationData.IsInitialized);
                command.Parameters.AddWithValue("Role", componentConfigurationData.TypeName);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Maps the boolean state to 1 for enabled and 0 for disabled. The connection is created
        /// here and handed unopened to the reader, and the using block disposes it after the read.
        /// </summary>
        public static int GetRoleStatus(Type role, string database)
        {
            var enabled = false;
            var connectionString = DatabaseOperations.GetConnectionString(database);
            using (var connection = new SqlCeConnection(connectionString))
            {
                enabled = RoleConfigurationReader.GetRoleState(role, connection);
            }

            if (!enabled)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// The using block disposes the connection once the data has been returned.
        /// </summary>
        public static RoleConfigurationData GetRoleStatus(string connectionString)
        {
            using (var connection = new SqlCeConnection(connectionString))
            {
                return GetRoleStatus(connection);
            }
        }

        public static RoleConfigurationData GetRoleStatus(IDbConnection connection, IDbTransaction transaction = null)
        {
            var roleConfigurationData = RoleConfigurationReader.GetComponentConfigurationData(connection);

            return roleConfigurationData;
        }

        /// <summary>
        /// Opens the connection once, so the three saves below share it and the caller's
        /// transaction.
        /// </summary>
        public static void SaveRoleConfiguration(RoleConfigurationData configuration, IDbConnection connection, IDbTransaction transaction = null)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();

            // The order is central server, then OTI proxy, then mobile gateway. A failure partway
            // through leaves the earlier updates in place unless the caller's transaction is
            // rolled back.
            SaveRoleStatus(connection, configuration.CentralServerData, transaction);
            SaveRoleStatus(connection, configuration.OtiProxyData, transaction);
            SaveRoleStatus(connection, configuration.MobileGatewayData, transaction);
        }
    }
}
