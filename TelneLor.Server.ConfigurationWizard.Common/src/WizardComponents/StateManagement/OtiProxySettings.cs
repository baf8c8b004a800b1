/*
 * Loads and holds the OTI proxy role's settings, reading them through CSLA when the proxy can be
 * reached and is running, and from the local store otherwise. It relies on the
 * CentralServerSettings it receives for the remote flag and for the certificate thumbprint and
 * CSLA host and port used to log in. Reload also picks up a forced web connection base URL from
 * the configuration file and keeps it outside the dirty tracking. Setters mark settings dirty
 * before changing them, and changing the base URL also resets the agent connectivity state; saving
 * is left to the inherited behaviour.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    using System;
    using System.Data;

    using TelneLor.Server.RoleOTIProxy.BusinessObjects;
    using TelneLor.Server.Common;
    using TelneLor.Server.Configuration.Tools.ConfigurationFile;
    using TelneLor.Server.Interfaces;

    public class OtiProxySettings : SettingsManager
    {
        private CentralServerSettings _centralServerSettings;

        private ISetting _webConnectionBaseUrl;
        private ISetting _tcpServerPort;
        private ISetting _maxTcpServerConnections;
        private ISetting _agentConnectivityUrlState;
        private ISetting _isWebConnectionBaseUrlChanged;
        private ISetting _doNotAskForUnknownCertificates;

        public OtiProxySettings(CentralServerSettings centralServerSettings, IDbConnection connection, ISWLogger logger)
            : base(logger)
        {
            this.Reload(centralServerSettings, connection);
        }

        public void Reload(CentralServerSettings centralServerSettings, IDbConnection connection)
        {
            this._centralServerSettings = centralServerSettings;

            // Cleared so that a login that is skipped or fails leaves the proxy reported as not
            // running.
            this._isRunning = false;

            bool authenticatedViaCsla = false;

            // A login is tried when the proxy is configured remotely or the local proxy role is
            // enabled; otherwise the values come from the local store.
            if (this._centralServerSettings.IsOtiProxyConfiguredRemotely ||
                this._centralServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled)
            {
                authenticatedViaCsla = this.AuthenticateViaCsla();
                if (authenticatedViaCsla)
                {
                    this._isRunning = this.GetRoleStatus();
                }
            }

            try
            {
                // Unlike the gateway, this condition depends on the proxy running rather than on
                // it being remote, so a locally enabled proxy that answers and reports running is
                // also read through CSLA. A login that succeeds against a stopped proxy still
                // reads locally.
                bool loadLocally = !(this._isRunning && authenticatedViaCsla);
                
                string overriddenWebConnectionBaseUrl;
                // The result of the lookup isn't checked; whatever the out value holds, possibly
                // null, becomes OverridenInternetProxyUrl.
                ConfigurationFileHelper.TryGetForcedWebConnectionBaseUrl(this._logger, out overriddenWebConnectionBaseUrl);

                // Not UI state, so can load directly at this point 
                this.OverridenInternetProxyUrl = overriddenWebConnectionBaseUrl;

                this._agentConnectivityUrlState = LocalSetting.Load(CommonConstants.OTIProxy_AgentConnectionConnectivityState, 0, loadLocally, connection);
                // The Uri default is turned into text by Load, and the WebConnectionBaseUrl getter
                // parses it back.
                this._webConnectionBaseUrl = LocalSetting.Load(CommonConstants.OtiProxy_WebConnectivityBaseUrl, new Uri("https://localhost:443/TelneLor/OTI"), loadLocally, connection);
                this._tcpServerPort = LocalSetting.Load(CommonConstants.OTIProxy_TcpServerPort, -1, loadLocally, connection);
                this._maxTcpServerConnections = LocalSetting.Load(CommonConstants.OTIProxy_TcpServerMaxConnections, 0, loadLocally, connection);
                this._isWebConnectionBaseUrlChanged = LocalSetting.Load(CommonConstants.OTIProxy_IsWebConnectionBaseUrlChanged, false, loadLocally, connection);
                this._doNotAskForUnknownCertificates = LocalSetting.Load(CommonConstants.OTIProxy_DoNotAskForUnknownCertificates, false, loadLocally, connection);

                // Taken before any edits so that later code can tell whether the TCP port or the
                // base URL's port changed; with the default URL the URL port is 443.
                this.OriginalTcpServerPort = this.TcpServerPort;
                this.OriginalWebConnectionBaseUrlPort = this.WebConnectionBaseUrl.Port; 
            }
            catch (Exception ex)
            {
                // An exception here leaves the remaining fields unset, and the properties that
                // read them will then throw.
                this._logger.ErrorFormat("OtiProxySettings - Exception caught during reading otiProxy settings. Exception message: {0}, stack trace: {1}.", ex.Message, ex.StackTrace);
            }
        }

        public bool DoNotAskForUnknownCertificates
        {
            get
            {
                return bool.Parse(this._doNotAskForUnknownCertificates.Value);
            }
            set
            {
                if (bool.Parse(this._doNotAskForUnknownCertificates.Value) != value)
                {
                    this.MarkDirty(this._doNotAskForUnknownCertificates);
                    this._doNotAskForUnknownCertificates.Value = value.ToString();
                }
            }
        }

        public bool IsWebConnectionBaseUrlChanged
        {
            get
            {
                return bool.Parse(this._isWebConnectionBaseUrlChanged.Value);
            }
            set
            {
                // WebConnectionBaseUrl is the url that agent establishes connect to on oti proxy. Changing it
                // is important since whenever we modify it we should also plan to inform
                // all agents that connection settings were changed.
                if (bool.Parse(this._isWebConnectionBaseUrlChanged.Value) != value)
                {
                    this.MarkDirty(this._isWebConnectionBaseUrlChanged);
                    this._isWebConnectionBaseUrlChanged.Value = value.ToString();
                }
            }
        }

        public Uri WebConnectionBaseUrl
        {
            get
            {
                // Builds a new Uri from the stored text on every read; text that isn't an absolute
                // URI makes it throw UriFormatException.
                return new Uri(this._webConnectionBaseUrl.Value);
            }
            set
            {
                // Uri.Equals decides whether this is a change. On a change the connectivity state
                // is reset to 0, which marks that setting dirty only if it wasn't already 0. value
                // must not be null, because it is converted with ToString.
                if (!this.WebConnectionBaseUrl.Equals(value))
                {
                    this.MarkDirty(this._webConnectionBaseUrl);
                    this._webConnectionBaseUrl.Value = value.ToString();
                    this.AgentConnectivityUrlState = 0;
                }
            }
        }

        public int TcpServerPort
        {
            get
            {
                return this._tcpServerPort.GetInt32Value();
            }
            set
            {
                if (!this._tcpServerPort.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._tcpServerPort);
                    this._tcpServerPort.Value = value.ToString();
                }
            }
        }

        public int MaxTcpServerConnections
        {
            get
            {
                return this._maxTcpServerConnections.GetInt32Value();
            }
            set
            {
                if (!this._maxTcpServerConnections.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._maxTcpServerConnections);
                    this._maxTcpServerConnections.Value = value.ToString();
                }
            }
        }

        public int AgentConnectivityUrlState
        {
            get
            {
                return this._agentConnectivityUrlState.GetInt32Value();
            }

            set
            {
                if (!this._agentConnectivityUrlState.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._agentConnectivityUrlState);
                    this._agentConnectivityUrlState.Value = value.ToString();
                }
            }
        }

        /// <summary>
        /// This setting is loaded directly when the settings are loaded and so does not need to be dirty
        /// </summary>
        public string OverridenInternetProxyUrl { get; private set; }

        /// <summary>
        /// Both original values are set only in Reload.
        /// </summary>
        public int OriginalTcpServerPort { get; private set; }

        public int OriginalWebConnectionBaseUrlPort { get; private set; }

        /// <summary>
        /// Logs in to the central server's CSLA host and port with its server certificate
        /// thumbprint, not with OtiProxyCslaHost and OtiProxyCslaPort; exceptions are logged and
        /// reported as false.
        /// </summary>
        protected override bool AuthenticateViaCsla()
        {
            bool authenticated = false;
            try
            {
                authenticated = this._cslaHelper.Authenticate(this._centralServerSettings.CertificateThumbprint, this._centralServerSettings.CslaHost, this._centralServerSettings.CslaPort);
            }
            catch (Exception e)
            {
                this._logger.ErrorFormat("OtiProxySettings - Exception caught during connection to oti proxy server via csla. Exception message: {0}, Stack trace: {1}",
                    e.Message, e.StackTrace);
            }

            return authenticated;
        }

        /// <summary>
        /// Runs only after a successful login; failures are logged and reported as not running.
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
                this._logger.ErrorFormat("OtiProxySettings - Exception caught during checking status of oti proxy server via csla. Exception message: {0}, Stack trace: {1}", e.Message, e.StackTrace);
            }

            return status;
        }
    }
}
