/*
 * Reads role flags from the RoleConfiguration table. GetRoleState tells whether one role is
 * enabled by selecting its Status column for a role name, either a Type's full name or a plain
 * type-name string. The ServerIn*Role properties wrap it, each with a fresh connection.
 * GetComponentConfigurationData reads every row and hands them to the InitalizeFromReader
 * extension. Each query method logs and catches any exception and returns a default result instead
 * of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.EventLogger;
using Csla.Data;


namespace TelneLor.Server.Common.RoleConfiguration
{
    public class RoleConfigurationReader
    {
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// These names are shared by the queries below and by RoleConfigurationDataDbExtensions
        /// when it looks up column ordinals.
        /// </summary>
        public const string TableName = "RoleConfiguration";
        public const string FieldRole = "Role";
        public const string FieldStatus = "Status";
        public const string FieldInitialized = "IsInitialized";

        /// <summary>
        /// Returns status for specified Component type.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool GetRoleState(Type role)
        {
            // The connection is created here and disposed when the call returns.
            using (IDbConnection connection = Database.CreateConnection())
            {
                return GetRoleState(role, connection);
            }
           
        }

        /// <summary>
        /// Each read creates a connection and queries the database anew; nothing is cached between
        /// reads.
        /// </summary>
        public static bool ServerInOtiRole
        {
			get
			{
                using (IDbConnection connection = Database.CreateConnection())
                {
                    return GetRoleState(CommonConstants.OtiProxyTypeName, connection);
                }
			}
        }

        public static bool ServerInCentralRole
        {
			get
			{
                using (IDbConnection connection = Database.CreateConnection())
                {
                    return GetRoleState(CommonConstants.CentralServerTypeName, connection);
                }
			}
        }

        public static bool ServerInGatewayRole
        {
			get
			{
                using (IDbConnection connection = Database.CreateConnection())
                {
                    return GetRoleState(CommonConstants.MobileGateWayTypeName, connection);
                }
			}
        }

        /// <summary>
        /// Returns status for specified Component type.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool GetRoleState(Type role, IDbConnection connection)
        {
            // Stays false when no row matches or the query fails, so false can mean disabled, not
            // configured or an error.
            bool state = false;
            try
            {
                // Produces SELECT [Status] FROM [RoleConfiguration] WHERE [Role] = @Role; the role
                // value goes in as a parameter, not into the query text.
                string query = string.Format("SELECT [{0}] FROM [{1}] WHERE [{2}] = @{2}",
                    FieldStatus, TableName, FieldRole);

                log.DebugFormat("SQL query: {0}", query);

                // A caller-supplied connection is opened if needed but is not closed here, so its
                // owner must close it.
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                using (IDbCommand command = Database.CreateCommand(query, connection))
                {
                    // Role rows are keyed by the full type name; a null role throws here, is
                    // caught below, and the method returns false.
                    command.Parameters.Add(Database.CreateParameter(FieldRole, SqlDbType.NVarChar, role.FullName));
                    using (IDataReader reader = command.ExecuteReader())
                        if (reader.Read())
                        {
                            // Only the first matching row counts.
                            state = reader.GetBoolean(0);
                        }
                }
            }
            catch (Exception ex)
            {
                string message = "Exception occured during reading role configuration from database. Error: {0}, StackTrace: {1}";
                log.ErrorFormat(message, ex.Message, ex.StackTrace);
                EventLogger.EventLogger.Instance.LogWarning(message, EventLogger.EventLogger.EventId.TopLevelExecutiveEvent);
            }

            return state;
        }

        /// <summary>
        /// Gets all the component data for each configured role.
        /// Returns unintialized data if none are found.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static RoleConfigurationData GetComponentConfigurationData(IDbConnection connection)
        {
            RoleConfigurationData roleData = new RoleConfigurationData();
            try
            {
                string query = string.Format("SELECT [{0}], [{1}], [{2}] FROM [{3}]",
                                             FieldStatus, FieldInitialized, FieldRole, TableName);
                 
                log.DebugFormat("SQL query: {0}", query);

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                using (var command = Database.CreateCommand(query, connection))
                using (IDataReader reader = command.ExecuteReader())
                using (var safeDataReader = new SafeDataReader(reader))
                {
                    // CSLA's SafeDataReader wrapper returns default values for null columns, so a
                    // null Status or IsInitialized reads as false instead of throwing.
                    roleData.InitalizeFromReader(safeDataReader);
                    return roleData;
                }
            }
            catch (Exception ex)
            {
                string message = "Exception occured during reading role configuration from database. Error: {0}, StackTrace: {1}";
                log.ErrorFormat(message, ex.Message, ex.StackTrace);
                EventLogger.EventLogger.Instance.LogWarning(message, EventLogger.EventLogger.EventId.TopLevelExecutiveEvent);
            }

            // Reached only after an exception; roleData may then be partly filled, holding the
            // roles read before the failure.
            return roleData;
        }

        /// <summary>
        /// Same lookup as the Type overload but keyed by a type-name string, and the optional
        /// transaction lets the query run inside the caller's transaction.
        /// </summary>
        public static bool GetRoleState(string typeName, IDbConnection connection, IDbTransaction transaction = null)
        {
            bool state = false;
            try
            {
                string query = string.Format("SELECT [{0}] FROM [{1}] WHERE [{2}] = @{2}",
                                             FieldStatus,
                                             TableName,
                                             FieldRole);

                log.DebugFormat("SQL query: {0}", query);

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                // The transaction, null by default, is attached to the command so the read sees
                // that transaction's uncommitted changes.
                using (IDbCommand command = Database.CreateCommand(query, connection, transaction))
                {
                    command.Parameters.Add(Database.CreateParameter(FieldRole, SqlDbType.NVarChar, typeName));
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            state = reader.GetBoolean(0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = "Exception occured during reading role configuration from database. Error: {0}, StackTrace: {1}";
                log.ErrorFormat(message, ex.Message, ex.StackTrace);
                EventLogger.EventLogger.Instance.LogWarning(message, EventLogger.EventLogger.EventId.TopLevelExecutiveEvent);
            }

            return state;
        }
    }
}
