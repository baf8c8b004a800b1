/*
 * Loads, holds and writes back the central server role's wizard settings, and creates the OTI
 * proxy and mobile gateway settings objects that depend on them. Reload reads the role
 * configuration, the stored credentials and the CSLA connection settings. When role data exists,
 * it then tries a CSLA login to learn whether the central server is running and its version, loads
 * the remaining settings and builds the two child settings objects. Property setters call
 * MarkDirty before overwriting a value, and Flushdata writes this object's changes and then each
 * child's. The OTI proxy and gateway host and port properties fall back to the CSLA host and port
 * unless that role is flagged as configured remotely.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    using System;
    using System.Data;

    using TelneLor.Server.BusinessObjects;
    using TelneLor.Server.RoleCentralServer.BusinessObjects;
    using ServerInformation = TelneLor.Server.RoleCentralServer.BusinessObjects.ServerInformation;
    using TelneLor.Server.Common;
    using TelneLor.Server.Common.RoleConfiguration;
    using TelneLor.Server.Configuration.Tools.Configuration;
    using TelneLor.Server.Interfaces;
    using System.Net;
    using TelneLor.Server.Configuration.Tools.UserManagement;
    using Csla;

    public class CentralServerSettings : SettingsManager
    {
        private RoleConfigurationData _roleConfigurationData;
        /// <summary>
        /// Created only at the end of LoadServerSettings, so this field and the gateway one stay
        /// null until a Reload finds role data; Flushdata checks both for null.
        /// </summary>
        private OtiProxySettings _otiProxySettings;
        private GatewaySettings _gatewaySettings;

        /// <summary>
        /// Each ISetting keeps its value as a string, and the numeric and boolean properties parse
        /// it on every read, so stored text that doesn't parse makes the getter throw.
        /// </summary>
        private ISetting _cslaHost;
        private ISetting _cslaPort;
        private ISetting _isOtiProxyConfiguredRemotely;
        private ISetting _isGatewayConfiguredRemotely;
        private ISetting _certificateThumbprint;
        private ISetting _communicationHostAddress;
        private ISetting _communicationPort;
        private ISetting _otiProxyCslaHost;
        private ISetting _otiProxyCslaPort;
        private ISetting _mobileGatewayCslaHost;
        private ISetting _mobileGatewayPort;
        private ISetting _clientCertificateThumbprint;
        private ISetting _mrcForwardingType;
        private ISetting _mrcListeningPort;

        public CentralServerSettings(ISWLogger logger)
            : base(logger)
        {
        }

        public void Reload(IDbConnection connection)
        {
            // Cleared first so that a login that is skipped or fails below leaves the role
            // reported as not running.
            this._isRunning = false;

            this._roleConfigurationData = RoleConfiguration.GetRoleStatus(connection);

            this.LoadUserCredentials(connection);

            // Central server can change the cert independent of the CSLA host,
            // entry will be present for both, but values may not match and shouldn't be used
            string serverThumbprint;
            Settings.TryGetServerCertificateThumbprint(connection, out serverThumbprint);

            string clientThumbprint;
            Settings.TryGetClientCertificateThumbprint(connection, out clientThumbprint);

            // This is potentially bad,
            // but to keep backwards compat with existing code, use the setting for all cases
            this._cslaHost = LocalSetting.Load(CommonConstants.CW_ServerHost, string.Empty, true, connection);
            // int.MinValue is the default handed to the lookup for this port; it is not a usable
            // port value.
            this._cslaPort = LocalSetting.Load(CommonConstants.CW_ServerPort, int.MinValue, true, connection);
            this._certificateThumbprint = LocalSetting.Load(CommonConstants.General_CertificateThumbprint, string.Empty, true, connection);
            this._clientCertificateThumbprint = LocalSetting.Load(CommonConstants.General_ClientCertThumbprint, string.Empty, true, connection);

            // Reset here and set again only after a successful CSLA login in LoadServerSettings,
            // so it stays null when the role is disabled, the server can't be reached or role data
            // is missing.
            this.ServerVersion = null;

            // With no role configuration, the remaining settings are not loaded and the child
            // settings objects are not created; on a first Reload those fields stay null.
            if (this._roleConfigurationData != null)
            {
                this.LoadServerSettings(connection);
            }
        }

        /// <summary>
        /// Each credential is assigned only when its read succeeds, so a failed read keeps whatever
        /// the property held before, including a value from an earlier Reload.
        /// </summary>
        private void LoadUserCredentials(IDbConnection connection)
        {
            NetworkCredential consoleUserCredentials;
            if (ConsoleUser.TryReadDefaultConsoleUserCredentials(connection, out consoleUserCredentials))
            {
                this.UserAccount = consoleUserCredentials;
            }

            NetworkCredential adminCredentials;
            if (AdminUser.TryReadDefaultAdminCredentials(connection, out adminCredentials))
            {
                this.AdminAccount = adminCredentials;
            }
        }

        /// <summary>
        /// Must run after the CSLA host, port and thumbprint are loaded in Reload, because the
        /// login below uses them.
        /// </summary>
        private void LoadServerSettings(IDbConnection connection)
        {
            if (this._roleConfigurationData.CentralServerData.IsEnabled)
            {
                bool authSuccess = this.AuthenticateViaCsla();
                if (authSuccess)
                {
                    this._isRunning = this.GetRoleStatus();
                    // After a successful login, the current CSLA principal's identity is cast to
                    // ServerIdentity to read the host version; this happens before the child
                    // settings below log in to their own hosts.
                    this.ServerVersion = ((ServerIdentity) ApplicationContext.User.Identity).HostVersion;
                }
            }
            
            // These values are read from the local store whether or not the login succeeded.
            this._communicationPort = LocalSetting.Load(CommonConstants.CentralServer_TcpServerPort, int.MinValue, true, connection);
            this._isOtiProxyConfiguredRemotely = LocalSetting.Load(CommonConstants.CentralServer_RemoteProxyConfigured, false, true, connection);
            this._isGatewayConfiguredRemotely = LocalSetting.Load(CommonConstants.CW_RemoteGatewayConfigured, false, true, connection);
            this._communicationHostAddress = LocalSetting.Load(CommonConstants.CentralServer_TcpServerIpAddress, string.Empty, true, connection);
            
            this._otiProxyCslaHost = LocalSetting.Load(CommonConstants.CentralServer_OTIProxyCSLAHost, string.Empty, true, connection);
            this._otiProxyCslaPort = LocalSetting.Load(CommonConstants.CentralServer_OTIProxyCSLAPort, -1, true, connection);
            this._mobileGatewayCslaHost = LocalSetting.Load(CommonConstants.CW_MobileGatewayHost, string.Empty, true, connection);
            this._mobileGatewayPort = LocalSetting.Load(CommonConstants.CW_MobileGatewayPort, -1, true, connection);

            this._mrcForwardingType = LocalSetting.Load(CommonConstants.CentralServer_MrcForwardingType, 0, true, connection);
            this._mrcListeningPort = LocalSetting.Load(CommonConstants.CentralServer_MrcListeningPort, -1, true, connection);
            this.OriginalMrcListeningPort = this.MrcListeningPort; // Only returns local value

            // Like OriginalMrcListeningPort, this is a snapshot of the port as loaded; the setters
            // never update it, so it keeps the pre-edit value until the next Reload.
            this.OriginalCslaPort = this.CslaPort;

            // The children are built last because their Reload reads this object's remote flags,
            // thumbprints and CSLA host and port; if they were built earlier, those fields would
            // still be null or left over from the previous load.
            this._otiProxySettings = new OtiProxySettings(this, connection, this._logger);
            this._gatewaySettings = new GatewaySettings(this, connection, this._logger);
        }

        public string CslaHost
        {
            get
            {
                return this._cslaHost.Value;
            }
            set
            {
                // The comparison ignores case, so changing only the letter case, for example
                // 'Server01' to 'SERVER01', neither marks the setting dirty nor stores the new
                // spelling.
                if (!string.Equals(this._cslaHost.Value, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    // MarkDirty is called before the value is overwritten; every setter in these
                    // settings classes keeps this order.
                    this.MarkDirty(this._cslaHost);
                    this._cslaHost.Value = value;
                }
            }
        }

        public int CslaPort
        {
            get
            {
                // GetInt32Value throws ArgumentException when the stored text isn't an integer.
                return this._cslaPort.GetInt32Value();
            }
            set
            {
                if (!this._cslaPort.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._cslaPort);
                    this._cslaPort.Value = value.ToString();
                }
            }
        }

        public int MrcForwardingType
        {
            get
            {
                return this._mrcForwardingType.GetInt32Value();
            }
            set
            {
                // Unlike the other setters there is no equality check, so assigning the current
                // value still marks the setting dirty.
                this.MarkDirty(this._mrcForwardingType);
                this._mrcForwardingType.Value = value.ToString();
            }
        }

        public int MrcListeningPort
        {
            get
            {
                return this._mrcListeningPort.GetInt32Value();
            }
            set
            {
                if (this._mrcListeningPort.GetInt32Value() != value)
                {
                    this.MarkDirty(this._mrcListeningPort);
                    this._mrcListeningPort.Value = value.ToString();
                }
            }
        }

        /// <summary>
        /// Set only in LoadServerSettings.
        /// </summary>
        public int OriginalMrcListeningPort { get; private set; }
        public int OriginalCslaPort { get; private set; }

        public bool IsOtiProxyConfiguredRemotely
        {
            get
            {
                // bool.Parse accepts 'True' or 'False' in any case, which is the form
                // bool.ToString writes back in the setter; any other text throws FormatException.
                return bool.Parse(this._isOtiProxyConfiguredRemotely.Value);
            }
            set
            {
                if (!bool.Parse(this._isOtiProxyConfiguredRemotely.Value).Equals(value))
                {
                    this.MarkDirty(this._isOtiProxyConfiguredRemotely);
                    this._isOtiProxyConfiguredRemotely.Value = value.ToString();
                }
            }
        }

        public bool IsGatewayConfiguredRemotely
        {
            get
            {
                return bool.Parse(this._isGatewayConfiguredRemotely.Value);
            }
            set
            {
                if (!bool.Parse(this._isGatewayConfiguredRemotely.Value).Equals(value))
                {
                    this.MarkDirty(this._isGatewayConfiguredRemotely);
                    this._isGatewayConfiguredRemotely.Value = value.ToString();
                }
            }
        }

        public string CertificateThumbprint
        {
            get
            {
                return this._certificateThumbprint.Value;
            }
            set
            {
                if (!string.Equals(this._certificateThumbprint.Value, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.MarkDirty(this._certificateThumbprint);
                    this._certificateThumbprint.Value = value;
                }
            }
        }

        public string ClientCertificateThumbprint
        {
            get
            {
                return this._clientCertificateThumbprint.Value;
            }
            set
            {
                if (!string.Equals(this._clientCertificateThumbprint.Value, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.MarkDirty(this._clientCertificateThumbprint);
                    this._clientCertificateThumbprint.Value = value;
                }
            }
        }

        public string CommunicationHostAddress
        {
            get
            {
                return this._communicationHostAddress.Value;
            }
            set
            {
                if (!string.Equals(this._communicationHostAddress.Value, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.MarkDirty(this._communicationHostAddress);
                    this._communicationHostAddress.Value = value;
                }
            }
        }

        public int CommunicationPort
        {
            get
            {
                return this._communicationPort.GetInt32Value();
            }
            set
            {
                if (!this._communicationPort.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._communicationPort);
                    this._communicationPort.Value = value.ToString();
                }
            }
        }

        public string OtiProxyCslaHost
        {
            get
            {
                // if we aren't configuring oti proxy, this value depends on CSLA host
                if (!this.IsOtiProxyConfiguredRemotely)
                {
                    return this.CslaHost;
                }
                else
                {
                    return this._otiProxyCslaHost.Value;
                }
            }
            set
            {
                // When the proxy isn't remote, writing this host also rewrites the shared CSLA
                // host, and then the proxy's own setting is updated as well, compared
                // case-sensitively, unlike CslaHost. For example, with the flag false, setting
                // 'cs2' changes both CslaHost and the stored proxy host to 'cs2'.
                if (!this.IsOtiProxyConfiguredRemotely)
                    this.CslaHost = value;

                if (!string.Equals(this._otiProxyCslaHost.Value, value))
                {
                    this.MarkDirty(this._otiProxyCslaHost);
                    this._otiProxyCslaHost.Value = value;
                }
            }
        }

        public int OtiProxyCslaPort
        {
            get
            {
                // if we aren't configurating oti proxy, this value depends on csla port
                if (!this.IsOtiProxyConfiguredRemotely)
                {
                    return this.CslaPort;
                }
                else
                {
                    return this._otiProxyCslaPort.GetInt32Value();
                }
            }
            set
            {
                // Same coupling as the host: with the flag false, setting 4600 writes both
                // CslaPort and the proxy's own stored port.
                if (!this.IsOtiProxyConfiguredRemotely)
                    this.CslaPort = value;

                if (!this._otiProxyCslaPort.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._otiProxyCslaPort);
                    this._otiProxyCslaPort.Value = value.ToString();
                }
            }
        }

        /// <summary>
        /// Replacing this doesn't reload anything; the child settings read it only during their own
        /// Reload.
        /// </summary>
        public RoleConfigurationData RoleConfigurationData
        {
            get
            {
                return this._roleConfigurationData;
            }
            set
            {
                this._roleConfigurationData = value;
            }
        }

        public string MobileGateWayHost
        {
            get
            {
                // Same fallback as the OTI proxy host, but keyed on the gateway's remote flag.
                if (!this.IsGatewayConfiguredRemotely)
                {
                    return this.CslaHost;
                }
                else
                {
                    return this._mobileGatewayCslaHost.Value;
                }
            }
            set
            {
                if (!this.IsGatewayConfiguredRemotely)
                    this.CslaHost = value;

                if (!string.Equals(this._mobileGatewayCslaHost.Value, value))
                {
                    this.MarkDirty(this._mobileGatewayCslaHost);
                    this._mobileGatewayCslaHost.Value = value;
                }
            }
        }

        public int MobileGatewayPort
        {
            get 
            {
                if (!this.IsGatewayConfiguredRemotely)
                {
                    return this.CslaPort;
                }
                else
                {
                    return this._mobileGatewayPort.GetInt32Value();
                }
            }
            set
            {
                if (!this.IsGatewayConfiguredRemotely)
                    this.CslaPort = value;

                if (!this._mobileGatewayPort.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._mobileGatewayPort);
                    this._mobileGatewayPort.Value = value.ToString();
                }
            }
        }

        /// <summary>
        /// Null unless the last Reload logged in to the central server successfully.
        /// </summary>
        public Version ServerVersion { get; private set; }

        public GatewaySettings GatewaySettings
        {
            get
            {
                return this._gatewaySettings;
            }
        }

        public OtiProxySettings OtiProxySettings
        {
            get
            {
                return this._otiProxySettings;
            }
        }

        /// <summary>
        /// The login is attempted only when the role is enabled and the thumbprint and host are
        /// non-empty. Any exception, including an unparsable port from GetInt32Value, is logged and
        /// reported as false, so callers see only success or failure.
        /// </summary>
        protected override bool AuthenticateViaCsla()
        {
            bool authenticated = false;
            try
            {
                if (this._roleConfigurationData.CentralServerData.IsEnabled &&
                    this._certificateThumbprint != null && !string.IsNullOrEmpty(this._certificateThumbprint.Value) &&
                    this._cslaHost != null && !string.IsNullOrEmpty(this._cslaHost.Value) &&
                    this._cslaPort != null)
                {
                    authenticated = this._cslaHelper.Authenticate(this._certificateThumbprint.Value, this._cslaHost.Value, this._cslaPort.GetInt32Value());
                }
            }
            catch (Exception e)
            {
                this._logger.ErrorFormat("CentralServerSettings - Exception caught during connection to central server via csla. Exception message: {0}, Stack trace: {1}",
                    e.Message, e.StackTrace);
            }

            return authenticated;
        }

        /// <summary>
        /// Relies on a prior successful AuthenticateViaCsla, which LoadServerSettings ensures; a
        /// failed fetch is logged and reported as not running.
        /// </summary>
        protected override bool GetRoleStatus()
        {
            bool status = false;
            try
            {
                ServerInformation serverInformation = ServerInformation.GetServerInformation();
                status = serverInformation.IsRunning;
            }
            catch (Exception e)
            {
                this._logger.ErrorFormat("CentralServerSettings - Exception caught during checking central server status via csla. Exception message: {0}, Stack trace: {1}", e.Message, e.StackTrace);
            }

            return status;

        }

        /// <summary>
        /// Writes this object's changes first and then the proxy's and the gateway's, all on the
        /// same connection and optional transaction. The null checks cover a Reload that found no
        /// role configuration.
        /// </summary>
        public override void Flushdata(IDbConnection connection, IDbTransaction transaction = null)
        {
            base.Flushdata(connection, transaction);

            if (null != this._otiProxySettings)
            {
                this._otiProxySettings.Flushdata(connection, transaction);
            }

            if (null != this._gatewaySettings)
            {
                this._gatewaySettings.Flushdata(connection, transaction);
            }
        }

        /// <summary>
        /// Set from stored credentials in Reload and also writable by callers; it isn't tracked
        /// through MarkDirty.
        /// </summary>
        public NetworkCredential UserAccount { get; set; }

        public NetworkCredential AdminAccount { get; set; }
    }
}
