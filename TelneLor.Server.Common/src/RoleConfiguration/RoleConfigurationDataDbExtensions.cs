/*
 * Fills a RoleConfigurationData from rows of the role configuration table, sending each row by its
 * Role column to the matching property.
 */
using System.Collections.Generic;
using System.Data;
using Csla.Data;

namespace TelneLor.Server.Common.RoleConfiguration
{
    public static class RoleConfigurationDataDbExtensions
    {
        public static void InitalizeFromReader(this RoleConfigurationData configurationData, IDataReader dataReader)
        {
            // Maps each known role name to a setter, so a new role needs an entry here and a
            // property on RoleConfigurationData.
            IDictionary<string, System.Action<IDataReader, string>> actionByRole =
                new Dictionary<string, System.Action<IDataReader, string>>();

            actionByRole.Add(CommonConstants.CentralServerTypeName,
                             (reader, typeName) => configurationData.CentralServerData = GetComponentData(reader, typeName));
            actionByRole.Add(CommonConstants.OtiProxyTypeName,
                             (reader, typeName) => configurationData.OtiProxyData = GetComponentData(reader, typeName));
            actionByRole.Add(CommonConstants.MobileGateWayTypeName,
                             (reader, typeName) => configurationData.MobileGatewayData = GetComponentData(reader, typeName));

            // A null reader leaves the data unchanged; rows with unknown role names are skipped,
            // and when a role appears twice the later row wins.
            while (dataReader != null && dataReader.Read())
            {
                // The ordinal is looked up again on every row; the reader must expose a Role
                // column or GetOrdinal throws.
                int roleIndex = dataReader.GetOrdinal(RoleConfigurationReader.FieldRole);
                string roleName = dataReader.GetString(roleIndex);

                System.Action<IDataReader, string> action;
                if (actionByRole.TryGetValue(roleName, out action))
                {
                    action(dataReader, roleName);
                }
            }
        }

        /// <summary>
        /// Reads the Status and IsInitialized columns of the current row as booleans, and the role
        /// name becomes TypeName.
        /// </summary>
        private static ComponentConfigurationData GetComponentData(IDataReader reader, string roleName)
        {
            int isEnabledOridinal = reader.GetOrdinal(RoleConfigurationReader.FieldStatus);
            int isInitializedOrdinal = reader.GetOrdinal(RoleConfigurationReader.FieldInitialized);

            bool isEnabled = reader.GetBoolean(isEnabledOridinal);
            bool isIntitialized = reader.GetBoolean(isInitializedOrdinal);

            ComponentConfigurationData data = new ComponentConfigurationData(isEnabled, isIntitialized, roleName);
            return data;
        }
    }
}
