/*
 * Loads server connection settings from a Settings table into read-only properties when an
 * instance is created, falling back to a fixed default for any name that is absent or cannot be
 * read. The constructor shares one connection across six lookups through GetSettingValue, which
 * runs one parameterized query per name and turns database errors into a logged warning.
 */
using System;
using System.Data;
using TelneLor.Server;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;

namespace TelneLor.Server.Common
{
    /// <summary>
    ///     Binds application settings to properties.
    /// </summary>
    public class ServerSettings
    {
        private static readonly ISWLogger log = new SWLogger();

        public ServerSettings()
        {
            // The connection is disposed when the block ends; the first lookup opens it, and later
            // lookups reuse it because it is then already open.
            using (IDbConnection conn = Database.CreateConnection())
            {
                HostName = GetSettingValue(conn, CommonConstants.CW_ServerHost, "localhost");
                // The conversion runs outside GetSettingValue's error handling, so a stored value
                // that is not an integer throws a FormatException from the constructor instead of
                // falling back to 6133.
                Port = Convert.ToInt32(GetSettingValue(conn, CommonConstants.CW_ServerPort, "6133"));
                CurrentCertificateThumbprint = GetSettingValue(conn, CommonConstants.General_CertificateThumbprint,
                    string.Empty);

                // Convert.ToBoolean accepts only true or false text in any letter case; other
                // stored text throws from the constructor.
                RemoteOtiProxyConfigured =
                    Convert.ToBoolean(GetSettingValue(conn, CommonConstants.CentralServer_RemoteProxyConfigured,
                        "False"));
                OtiProxyCslaHostName = GetSettingValue(conn, CommonConstants.CentralServer_OTIProxyCSLAHost, "localhost");
                OtiProxyCslaPort =
                    Convert.ToInt32(GetSettingValue(conn, CommonConstants.CentralServer_OTIProxyCSLAPort, "6133"));
            }
        }

        public string HostName { get; private set; }
        public int Port { get; private set; }
        public string CurrentCertificateThumbprint { get; private set; }

        public bool RemoteOtiProxyConfigured { get; private set; }
        public string OtiProxyCslaHostName { get; private set; }
        public int OtiProxyCslaPort { get; private set; }

        /// <summary>
        ///     Version of WCF interface provided by central server.
        /// </summary>
        public static int CentralServerWcfInterfaceVersion
        {
            get { return 120100; }
        }

        /// <summary>
        /// Returns the Value column of the first matching row, or defaultValue when no row matches
        /// or any exception occurs; transaction is passed through to the command and may be null.
        /// </summary>
        internal static string GetSettingValue(IDbConnection connection, string name, string defaultValue,
            IDbTransaction transaction = null)
        {
            string result = defaultValue;
            try
            {
                if (connection.State != ConnectionState.Open) connection.Open();

                log.InfoFormat("Getting server setting [{0}] from the database.", name);
                const string cmdText = "SELECT [Value] FROM Settings WHERE Name = @Name";
                log.DebugFormat("SQL query: {0}", cmdText);
                using (IDbCommand cmd = Database.CreateCommand(cmdText, connection, transaction))
                {
                    cmd.Parameters.Add(Database.CreateParameter("Name",
                        SqlDbType.NVarChar,
                        name));
                    using (IDataReader dr = cmd.ExecuteReader())
                        if (dr.Read())
                            result = dr.GetString(0);
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Error reading server setting [{0}] from database.", name), ex);
                result = defaultValue;
            }
            return result;
        }
    }
}
