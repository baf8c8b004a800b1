/*
 * Typed getters and setters for named rows of the Settings table, each bound to a key from
 * CommonConstants. Most settings come in two forms: one takes a database name and opens its own
 * SqlCeConnection, the other works on a caller's IDbConnection and optional transaction. Reads go
 * through GetValue<T>, which fetches the stored string and converts it to T; on any exception it
 * logs, writes the default back and returns the default. Writes go through SetValue, which only
 * UPDATEs existing rows and reports success only when exactly one row changed. Try variants treat
 * a null or empty stored string as absent.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using TelneLor.Server.Common;
using TelneLor.Server.Configuration.Tools.Database;

namespace TelneLor.Server.Configuration.Tools.Configuration
{
    /// <summary>
    /// Stateless holder of static accessors; the only shared state is the table and column names
    /// and the logger below.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// These names are spliced into the UPDATE text in SetValue, and the two column names also
        /// serve as the SQL parameter names there.
        /// </summary>
        private static readonly string SettingsTableName = "Settings";
        private static readonly string SettingsTableNameColumn = "Name";
        private static readonly string SettingsTableValueColumn = "Value";

        /// <summary>
        /// One logger for the whole class, used for warnings on failed reads and writes and for
        /// tracing each update.
        /// </summary>
        private static readonly Interfaces.ISWLogger log = new SWLogger();


        /// <summary>
        /// Reads through the caller's connection and transaction; if reading or converting fails,
        /// the default is written back under the same transaction before it is returned.
        /// </summary>
        public static string GetMrcForwardingType(IDbConnection connection, string defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<string>(connection, TelneLor.Server.Common.CommonConstants.CentralServer_MrcForwardingType,
                defaultValue, transaction);
        }

        public static string GetMrcForwardingType(string database, string defaultValue)
        {
            return GetValue<string>(database, CommonConstants.CentralServer_MrcForwardingType, defaultValue);
        }

        /// <summary>
        /// A null default is passed down, so a missing or empty value yields false, and the out
        /// value is whatever string the read produced.
        /// </summary>
        public static bool TryGetMrcForwardingType(IDbConnection connection, out string type,
            IDbTransaction transaction = null)
        {
            type = GetValue<string>(connection, CommonConstants.CentralServer_MrcForwardingType, null, transaction);
            return !string.IsNullOrEmpty(type);
        }

        /// <summary>
        /// The int is written in invariant culture, e.g. 2 is stored as "2"; the getters hand the
        /// value back as a string, not an int.
        /// </summary>
        public static void SetMrcForwardingType(string database, int value)
        {
            SetValue(database, CommonConstants.CentralServer_MrcForwardingType, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetMrcListeningPort(string database, string defaultValue)
        {
            return GetValue<string>(database, TelneLor.Server.Common.CommonConstants.CentralServer_MrcListeningPort, defaultValue);
        }

        public static string GetMrcListeningPort(IDbConnection connection, string defaultValue,
            IDbTransaction transaction = null)
        {
            // The transaction is forwarded here, so this read runs inside the caller's
            // transaction, like the Try variant.
            return GetValue<string>(connection, TelneLor.Server.Common.CommonConstants.CentralServer_MrcListeningPort,
                defaultValue, transaction);
        }

        /// <summary>
        /// Returns true only for a non-empty stored port string; no check is made that it parses as
        /// a number.
        /// </summary>
        public static bool TryGetMrcListeningPort(IDbConnection connection, out string port,
            IDbTransaction transaction = null)
        {
            port = GetValue<string>(connection, TelneLor.Server.Common.CommonConstants.CentralServer_MrcListeningPort, null,
                transaction);
            return !string.IsNullOrEmpty(port);
        }

        public static void SetMrcListeningPort(string database, string value)
        {
            SetValue(database, TelneLor.Server.Common.CommonConstants.CentralServer_MrcListeningPort, value);
        }

        public static string GetOTIProxyCSLAHostName(string database, string defaultValue)
        {
            return GetValue<string>(database, CommonConstants.CentralServer_OTIProxyCSLAHost, defaultValue);
        }

        public static string GetOTIProxyCSLAHostName(IDbConnection connection, string defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<string>(connection, CommonConstants.CentralServer_OTIProxyCSLAHost, defaultValue, transaction);
        }

        public static void SetOTIProxyCSLAHostName(string database, string value)
        {
            SetValue(database, CommonConstants.CentralServer_OTIProxyCSLAHost, value);
        }

        /// <summary>
        /// Unlike the database-name overload, this write joins the caller's transaction, so it is
        /// rolled back with it.
        /// </summary>
        public static void SetOTIProxyCSLAHostName(IDbConnection connection, string value,
            IDbTransaction transaction)
        {
            SetValue(connection, CommonConstants.CentralServer_OTIProxyCSLAHost, value, transaction);
        }

        public static int GetOTIProxyCSLAPort(string database, int defaultValue)
        {
            return GetValue<int>(database, TelneLor.Server.Common.CommonConstants.CentralServer_OTIProxyCSLAPort,
                defaultValue);
        }

        public static int GetOTIProxyCSLAPort(IDbConnection connection, int defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<int>(connection, TelneLor.Server.Common.CommonConstants.CentralServer_OTIProxyCSLAPort,
                defaultValue, transaction);
        }

        public static void SetOTIProxyCSLAPort(string database, int value)
        {
            SetValue(database, CommonConstants.CentralServer_OTIProxyCSLAPort,
                value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The port is formatted with the invariant culture so that GetValue&lt;int&gt; can read it
        /// back through the int converter.
        /// </summary>
        public static void SetOTIProxyCSLAPort(IDbConnection connection, int value, IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.CentralServer_OTIProxyCSLAPort,
                value.ToString(CultureInfo.InvariantCulture), transaction);
        }

        public static string GetWcfHostName(string database, string defaultValue)
        {
            return GetValue<string>(database, TelneLor.Server.Common.CommonConstants.CW_ServerHost, defaultValue);
        }

        public static string GetWcfHostName(IDbConnection connection, string defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<string>(connection, TelneLor.Server.Common.CommonConstants.CW_ServerHost, defaultValue, transaction);
        }

        public static void SetWcfHostName(string database, string value)
        {
            SetValue(database, TelneLor.Server.Common.CommonConstants.CW_ServerHost, value);
        }

        public static void SetWcfHostName(IDbConnection connection, string value,
            IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.CW_ServerHost, value, transaction);
        }

        /// <summary>
        /// Reads the server thumbprint key; false means the stored value is null or empty.
        /// </summary>
        public static bool TryGetServerCertificateThumbprint(IDbConnection connection, out string certificateThumbprint,
            IDbTransaction transaction = null)
        {
            certificateThumbprint = GetValue<string>(connection,
                TelneLor.Server.Common.CommonConstants.General_CertificateThumbprint,
                null, transaction);
            return !string.IsNullOrEmpty(certificateThumbprint);
        }
        /// <summary>
        /// Reads the same key that SetPairingCertThumbprint writes and
        /// TryGetOtiProxyPairingCertThumbprint reads.
        /// </summary>
        public static bool TryGetClientCertificateThumbprint(IDbConnection connection, out string certificateThumbprint,
           IDbTransaction transaction = null)
        {
            certificateThumbprint = GetValue<string>(connection,
                TelneLor.Server.Common.CommonConstants.General_ClientCertThumbprint,
                null, transaction);
            return !string.IsNullOrEmpty(certificateThumbprint);
        }

        /// <summary>
        /// The transaction parameter is not passed on: the read uses a new connection built from
        /// the database name. On a failed read the empty default is written back and the method
        /// returns false.
        /// </summary>
        public static bool TryGetServerCertificateThumbprint(string connection, out string certificateThumbprint,
            IDbTransaction transaction = null)
        {
            certificateThumbprint = GetValue<string>(connection,
                TelneLor.Server.Common.CommonConstants.General_CertificateThumbprint,
                string.Empty);
            return !string.IsNullOrEmpty(certificateThumbprint);
        }

        /// <summary>
        /// Returns true only if exactly one row with this name was updated; a missing row gives
        /// false, not an exception.
        /// </summary>
        public static bool SetServerCertificateThumbprint(IDbConnection connection, string certificateThumbprint,
            IDbTransaction transaction = null)
        {
            return SetValue(connection, CommonConstants.General_CertificateThumbprint, certificateThumbprint, transaction);
        }

        public static int GetTcpServerPort(string database, int defaultValue)
        {
            return GetValue<int>(database, TelneLor.Server.Common.CommonConstants.CentralServer_TcpServerPort,
                defaultValue);
        }

        public static int GetTcpServerPort(IDbConnection connection, int defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<int>(connection, TelneLor.Server.Common.CommonConstants.CentralServer_TcpServerPort,
                defaultValue, transaction);
        }


        /// <summary>
        /// Reads the OTI proxy port key, which SetTcpServerPort fills with the same value as the
        /// central server port.
        /// </summary>
        public static bool TryGetOtiTcpServerPort(IDbConnection connection, out string portNumber,
            IDbTransaction transaction = null)
        {
            portNumber = GetValue<string>(connection, TelneLor.Server.Common.CommonConstants.OTIProxy_TcpServerPort, null,
                transaction);
            return !string.IsNullOrEmpty(portNumber);
        }

        /// <summary>
        /// Both port keys are set to the same value within the caller's transaction, so they stay
        /// equal only if it commits. Each call's row count is ignored here.
        /// </summary>
        public static void SetTcpServerPort(IDbConnection connection, int value, IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.CentralServer_TcpServerPort,
                value.ToString(CultureInfo.InvariantCulture), transaction);

            SetValue(connection, TelneLor.Server.Common.CommonConstants.OTIProxy_TcpServerPort,
                value.ToString(CultureInfo.InvariantCulture), transaction);
        }


        public static int GetTcpServerMaxConnections(string database, int defaultValue)
        {
            return GetValue<int>(database, TelneLor.Server.Common.CommonConstants.OTIProxy_TcpServerMaxConnections,
                defaultValue);
        }

        public static int GetTcpServerMaxConnections(IDbConnection connection, int defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<int>(connection, TelneLor.Server.Common.CommonConstants.OTIProxy_TcpServerMaxConnections,
                defaultValue, transaction);
        }

        public static void SetTcpServerMaxConnections(IDbConnection connection, int value,
            IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.OTIProxy_TcpServerMaxConnections,
                value.ToString(CultureInfo.InvariantCulture), transaction);
        }

        /// <summary>
        /// The stored text must parse as an absolute URI; otherwise the default is returned and
        /// written back. A null default throws before any read, since it is turned into a string
        /// first.
        /// </summary>
        public static Uri GetOtiProxy_WebConnectivityBaseUrl(string database, Uri defaultValue)
        {
            var value = GetValue<string>(database,
                TelneLor.Server.Common.CommonConstants.OtiProxy_WebConnectivityBaseUrl, defaultValue.ToString());
            Uri url;
            // Example: a stored value of "" or a relative path such as "/api" fails here, so the
            // default is returned and saved over it.
            if (!Uri.TryCreate(value, UriKind.Absolute, out url))
            {
                log.Warn(
                    string.Format(
                        "Failed to read {0} from the database. Trying to save default value [{1}].",
                        TelneLor.Server.Common.CommonConstants.OtiProxy_WebConnectivityBaseUrl,
                        defaultValue));
                url = defaultValue;
                // This write opens its own connection; if it throws, the exception leaves the
                // method and the default is not returned.
                SetValue(database, TelneLor.Server.Common.CommonConstants.OtiProxy_WebConnectivityBaseUrl,
                    defaultValue.ToString());
            }

            return url;
        }
        /// <summary>
        /// Same parse-or-fall-back logic as the database-name overload, but the read and the repair
        /// write both use the caller's connection and transaction.
        /// </summary>
        public static Uri GetWebConnectivityBaseUrl(IDbConnection connection, Uri defaultValue, IDbTransaction transaction = null)
        {
            var value = GetValue<string>(connection,
                CommonConstants.OtiProxy_WebConnectivityBaseUrl, defaultValue.ToString(), transaction);
            Uri url;
            if (!Uri.TryCreate(value, UriKind.Absolute, out url))
            {
                log.Warn(
                    string.Format(
                        "Failed to read {0} from the database. Trying to save default value [{1}].",
                        CommonConstants.OtiProxy_WebConnectivityBaseUrl,
                        defaultValue));
                url = defaultValue;

                SetValue(connection, CommonConstants.OtiProxy_WebConnectivityBaseUrl,
                    defaultValue.ToString(), transaction: transaction);
            }
            return url;
        }

        public static void SetWebConnectivityBaseUrl(IDbConnection connection, string value, IDbTransaction transaction)
        {
            SetValue(connection, CommonConstants.OtiProxy_WebConnectivityBaseUrl, value, transaction);
        }


        public static int GetWcfPort(string database, int defaultValue)
        {
            return GetValue<int>(database, TelneLor.Server.Common.CommonConstants.CW_ServerPort, defaultValue);
        }

        public static int GetWcfPort(IDbConnection connection, int defaultValue, IDbTransaction transaction = null)
        {
            return GetValue<int>(connection, TelneLor.Server.Common.CommonConstants.CW_ServerPort, defaultValue,
                transaction);
        }

        public static void SetWcfPort(string database, int value)
        {
            SetValue(database, TelneLor.Server.Common.CommonConstants.CW_ServerPort,
                value.ToString());
        }

        public static void SetWcfPort(IDbConnection connection, int value, IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.CW_ServerPort,
                value.ToString(CultureInfo.InvariantCulture), transaction);
        }

        /// <summary>
        /// bool.ToString stores "True" or "False", which the bool converter in GetValue&lt;bool&gt;
        /// reads back.
        /// </summary>
        public static void SetCentralServerIsOTIProxyConfiguredRemotely(IDbConnection connection, bool value,
            IDbTransaction transaction)
        {
            SetValue(connection, CommonConstants.CentralServer_RemoteProxyConfigured, value.ToString(CultureInfo.InvariantCulture),
                transaction);
        }

        /// <summary>
        /// Any read or parse failure returns the default and writes its "True"/"False" form back
        /// over the stored value.
        /// </summary>
        public static bool GetCentralServerIsOTIProxyConfiguredRemotely(string database,
            bool defaultValue)
        {
            return GetValue<bool>(database, CommonConstants.CentralServer_RemoteProxyConfigured, defaultValue);
        }

        public static bool GetCentralServerIsOTIProxyConfiguredRemotely(IDbConnection connection,
            bool defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<bool>(connection, CommonConstants.CentralServer_RemoteProxyConfigured, defaultValue, transaction);
        }

        /// <summary>
        /// Stored as "True" or "False" within the caller's transaction.
        /// </summary>
        public static void SetIsMobileGatewayConfiguredRemotely(IDbConnection connection, bool value,
            IDbTransaction transaction)
        {
            SetValue(connection, CommonConstants.CW_RemoteGatewayConfigured, value.ToString(CultureInfo.InvariantCulture),
                transaction);
        }

        public static bool GetIsMobileGatewayConfiguredRemotely(string database,
            bool defaultValue)
        {
            return GetValue<bool>(database,TelneLor.Server.Common.CommonConstants.CW_RemoteGatewayConfigured, defaultValue);
        }

        public static bool GetIsMobileGatewayConfiguredRemotely(IDbConnection connection,
            bool defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<bool>(connection, TelneLor.Server.Common.CommonConstants.CW_RemoteGatewayConfigured, defaultValue, transaction);
        }


        public static string GetMobileGatewayHost(string database, string defaultValue)
        {
            return GetValue<string>(database, TelneLor.Server.Common.CommonConstants.CW_MobileGatewayHost, defaultValue);
        }

        public static string GetMobileGatewayHost(IDbConnection connection, string defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<string>(connection, TelneLor.Server.Common.CommonConstants.CW_MobileGatewayHost, defaultValue,
                transaction);
        }


        public static int GetMobileGatewayPort(IDbConnection connection, int defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<int>(connection, TelneLor.Server.Common.CommonConstants.CW_MobileGatewayPort, defaultValue,
                transaction);
        }


        public static void SetMobileGatewayHost(IDbConnection connection, string value, IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.CW_MobileGatewayHost, value, transaction);
        }

        /// <summary>
        /// Writes the client certificate key, the same one read by both
        /// TryGetClientCertificateThumbprint and TryGetOtiProxyPairingCertThumbprint.
        /// </summary>
        public static void SetPairingCertThumbprint(IDbConnection connection, string value, IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.General_ClientCertThumbprint, value, transaction);
        }

        public static string GetPairingCertThumbprint(string database, string defaultValue)
        {
            return GetValue<string>(database, TelneLor.Server.Common.CommonConstants.General_ClientCertThumbprint, defaultValue);
        }

        public static bool TryGetOtiProxyPairingCertThumbprint(IDbConnection connection,
            out string certificateThumbprint, IDbTransaction transaction = null)
        {
            certificateThumbprint = GetValue<string>(connection,
                TelneLor.Server.Common.CommonConstants.General_ClientCertThumbprint,
                null, transaction);
            return !string.IsNullOrEmpty(certificateThumbprint);
        }

        public static int GetGatewayPort(string database, int defaultValue)
        {
            return GetValue<int>(database, TelneLor.Server.Common.CommonConstants.MobileGateway_GatewayPortNumber, defaultValue);
        }

        public static int GetGatewayPort(IDbConnection connection, int defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<int>(connection, TelneLor.Server.Common.CommonConstants.MobileGateway_GatewayPortNumber,
                defaultValue, transaction);
        }


        public static void SetGatewayPort(string database, int value)
        {
            SetValue(database, TelneLor.Server.Common.CommonConstants.MobileGateway_GatewayPortNumber, value.ToString());
        }

        public static void SetGatewayPort(IDbConnection connection, int value, IDbTransaction transaction)
        {
            SetValue(connection, TelneLor.Server.Common.CommonConstants.MobileGateway_GatewayPortNumber,
                value.ToString(), transaction);
        }

        /// <summary>
        /// Returns the default, and writes it back, whenever the read throws.
        /// </summary>
        public static string GetGatewayCentralServercertThumbprint(IDbConnection connection, string defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<string>(connection,
                TelneLor.Server.Common.CommonConstants.MobileGateway_CentralServerCertThumbprint, defaultValue, transaction);
        }

        public static string GetGatewayCentralServerHost(IDbConnection connection, string defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<string>(connection,
                TelneLor.Server.Common.CommonConstants.MobileGateway_CentralServerHost,
                defaultValue, transaction);
        }

        public static int GetGatewayCentralServerPort(IDbConnection connection, int defaultValue,
            IDbTransaction transaction = null)
        {
            return GetValue<int>(connection, TelneLor.Server.Common.CommonConstants.MobileGateway_CentralServerPort,
                defaultValue, transaction);
        }



        /// <summary>
        /// Builds a connection string from the database name and creates a connection that is
        /// disposed after the read; it is passed on without being opened here. Any exception,
        /// including a failed conversion, is logged and the default's string form (or null) is
        /// written back through the database-name SetValue before the default is returned. That
        /// write rethrows on failure, so an exception can still leave this method.
        /// </summary>
        private static T GetValue<T>(string database, string name, T defaultValue)
        {
            try
            {
                var connectionString = DatabaseOperations.GetConnectionString(database);

                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    return GetValue(connection, name, defaultValue);
                }
            }
            catch (Exception ex)
            {
                log.Warn(
                    string.Format("Error reading setting [{0}] from the database. Trying to save default value [{1}].",
                        name, defaultValue), ex);
                // A null default is written as null; otherwise ToString is used, so int 0 is
                // stored as "0".
                SetValue(database, name, defaultValue != null ? defaultValue.ToString() : null);
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the stored text from ServerSettings, passing the default's string form as the
        /// fallback, then converts it with the TypeDescriptor converter for T. Example: for T =
        /// int, "8080" becomes 8080, while "abc" makes the converter throw, so the catch writes the
        /// default back under the caller's transaction and returns it.
        /// </summary>
        public static T GetValue<T>(IDbConnection connection, string name, T defaultValue,
            IDbTransaction transaction = null)
        {
            try
            {
                string value = ServerSettings.GetSettingValue(connection, name,
                    defaultValue != null ? defaultValue.ToString() : null, transaction);

                // The converter is chosen by T, so strings, ints and bools each go through their
                // own converter; a T with no string conversion throws and falls into the default
                // path.
                TypeConverter converter = TypeDescriptor.GetConverter(typeof (T));
                // The cast is needed because the converter returns object; a value of the wrong
                // type would throw and reach the catch below.
                T result = (T) converter.ConvertFromString(value);

                return result;
            }
            catch (Exception ex)
            {
                log.Warn(
                    string.Format("Error reading setting [{0}] from the database. Trying to save default value [{1}].",
                        name, defaultValue), ex);
                // The write joins the transaction the caller supplied, as the read did.
                SetValue(connection, name, defaultValue != null ? defaultValue.ToString() : null, transaction);
                return defaultValue;
            }
        }

        /// <summary>
        /// Opens a new connection for one write and disposes it afterwards. Failures are logged and
        /// rethrown, so callers see the original exception. The return value is false when no row
        /// or more than one row matched.
        /// </summary>
        public static bool SetValue(string database, string name, string value,
            IDbTransaction transaction = null)
        {
            bool result = false;

            try
            {
                string connectionString = DatabaseOperations.GetConnectionString(database);

                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    connection.Open();

                    // The transaction is forwarded to a connection created here, not to the one
                    // the transaction was started on.
                    result = SetValue(connection, name, value, transaction);
                }
            }
            catch (Exception exc)
            {
                log.Warn(string.Format("Error updating setting [{0}] with value [{1}] to database.", name, value), exc);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Opens the caller's connection if it is not open and leaves it open afterwards, because
        /// the caller owns it. The statement only updates; it never inserts, so a name with no row
        /// changes nothing and returns false.
        /// </summary>
        public static bool SetValue(IDbConnection connection, string name, string value,
            IDbTransaction transaction = null)
        {
            int rowsAffected = 0;
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                log.InfoFormat(
                    "Updating setting value for setting [{0}] with value [{1}] to the database.", name, value);

                // With the constants above this builds UPDATE [Settings] SET [Value] = @Value
                // WHERE Name = @Name, and both values are passed as parameters rather than spliced
                // into the text.
                var cmd = string.Format(
                    "UPDATE [{0}] SET [{1}] = @{2} WHERE {3} = @{4}",
                    SettingsTableName,
                    SettingsTableValueColumn,
                    SettingsTableValueColumn,
                    SettingsTableNameColumn,
                    SettingsTableNameColumn
                );
                log.DebugFormat("SQL query: {0}", cmd);

                // The cast requires the common CreateCommand to return a SqlCeCommand for this
                // connection; any other command type throws InvalidCastException here, which is
                // logged and rethrown.
                using (var command = (SqlCeCommand)TelneLor.Server.Common.Database.CreateCommand(cmd, connection, transaction))
                {

                    // The parameter names "Name" and "Value" must match the @Name and @Value
                    // placeholders built above.
                    command.Parameters.AddWithValue(SettingsTableNameColumn, name);
                    command.Parameters.AddWithValue(SettingsTableValueColumn, value);

                    rowsAffected = command.ExecuteNonQuery();
                }
            }
            catch (Exception exc)
            {
                log.Warn(string.Format("Error updating setting [{0}] with value [{1}] to database.", name, value), exc);
                throw;
            }

            // Success means exactly one row: a missing name gives 0 and false, and two rows with
            // the same name are both updated but still give false.
            return rowsAffected == 1;
        }
    }
}
