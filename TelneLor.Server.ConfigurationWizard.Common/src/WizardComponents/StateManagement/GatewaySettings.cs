/*
 * Loads and writes back the mobile gateway role's settings, deciding on each Reload whether to
 * read them from the local store or through CSLA from a remote gateway. It relies on the
 * CentralServerSettings it is given for the remote flag, the certificate thumbprints and the
 * gateway host and port. Reload tries a CSLA login when the gateway is configured remotely or
 * enabled locally, and reads values remotely only when the login succeeded and the gateway is
 * remote. Flushdata repeats the login for a remote gateway, and SaveSetting then sends each write
 * remotely or locally depending on that result.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    using System;
    using System.Data;
    using System.Globalization;

    using TelneLor.Server.BusinessObjects;
    using TelneLor.Server.RoleMobileGateway.BusinessObjects;
    using ServerInformation = TelneLor.Server.RoleMobileGateway.BusinessObjects.ServerInformation;
    using TelneLor.Server.Common;
    using TelneLor.Server.Interfaces;

    public class GatewaySettings : SettingsManager
    {
        private CentralServerSettings _centralServerSettings;

        private ISetting _gatewayPort;
        private ISetting _centralServerCertThumbprint;
        private ISetting _centralServerHost;
        private ISetting _centralServerPort;

        /// <summary>
        /// Set only by Flushdata and read by SaveSetting; false until the first flush.
        /// </summary>
        private bool _isAuthenticatedViaCslaRemotely;

        public GatewaySettings(CentralServerSettings centralServerSettings, IDbConnection connection, ISWLogger logger)
            : base(logger)
        {
            this.Reload(centralServerSettings, connection);
        }

        public void Reload(CentralServerSettings centralServerSettings, IDbConnection connection)
        {
            // Stored before the login because AuthenticateViaCsla reads it.
            this._centralServerSettings = centralServerSettings;

            this._isRunning = false;

            bool authenticatedViaCsla = false;
            if (this._centralServerSettings.IsGatewayConfiguredRemotely ||
                this._centralServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled)
            {
                authenticatedViaCsla = this.AuthenticateViaCsla();
                if (authenticatedViaCsla)
                {
                    this._isRunning = this.GetRoleStatus();
                }
            }

            try
            {
                // Worked cases: remote flag true and login succeeded gives false, so values come
                // from the remote Setting objects. A remote gateway whose login failed, or a
                // gateway that is only enabled locally, reads the local store.
                bool loadLocally = !(authenticatedViaCsla && this._centralServerSettings.IsGatewayConfiguredRemotely);

                this._gatewayPort = LocalSetting.Load(CommonConstants.MobileGateway_GatewayPortNumber, -1, loadLocally, connection);
                this._centralServerCertThumbprint = LocalSetting.Load(CommonConstants.MobileGateway_CentralServerCertThumbprint, string.Empty, loadLocally, connection);
                this._centralServerHost = LocalSetting.Load(CommonConstants.MobileGateway_CentralServerHost, string.Empty, loadLocally, connection);
                this._centralServerPort = LocalSetting.Load(CommonConstants.MobileGateway_CentralServerPort, -1, loadLocally, connection);

                this.OriginalGatewayPort = this.GatewayPort; // Only returns local value
            }
            catch (Exception ex)
            {
                // A failure partway through leaves the later fields unset (null on a first
                // Reload), and the properties that read them will then throw.
                this._logger.ErrorFormat("Exception caught during reading mobile gateway settings settings. Exception message: {0}, stack trace: {1}.", ex.Message, ex.StackTrace);
            }
        }

        public int GatewayPort
        {
            get
            {
                return this._gatewayPort.GetInt32Value();
            }

            set
            {
                if (!this._gatewayPort.GetInt32Value().Equals(value))
                {
                    this.MarkDirty(this._gatewayPort);
                    this._gatewayPort.Value = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public string CentralServerCertThumbprint
        {
            get
            {
                return this._centralServerCertThumbprint.Value;
            }

            set
            {
                // object.Equals compares exactly, so a thumbprint change that differs only in case
                // counts as a change, unlike the thumbprint setters in CentralServerSettings.
                if (!object.Equals(this._centralServerCertThumbprint.Value, value))
                {
                    this.MarkDirty(this._centralServerCertThumbprint);
                    this._centralServerCertThumbprint.Value = value;
                }
            }
        }

        public string CentralServerHost
        {
            get
            {
                return this._centralServerHost.Value;
            }

            set
            {
                // There is no equality check, so assigning any value, even the current one, marks
                // the setting dirty.
                this.MarkDirty(this._centralServerHost);
                this._centralServerHost.Value = value;
            }
        }

        public int CentralServerPort
        {
            get
            {
                return this._centralServerPort.GetInt32Value();
            }

            set
            {
                // Also marked dirty on every assignment.
                this.MarkDirty(this._centralServerPort);
                this._centralServerPort.Value = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public int OriginalGatewayPort { get; private set; }

        /// <summary>
        /// The remote flag picks the thumbprint: a remote gateway uses the client certificate,
        /// otherwise the server certificate is used. Host and port come from MobileGateWayHost and
        /// MobileGatewayPort, which fall back to the CSLA host and port when the gateway isn't
        /// remote. For example, with the flag false, CslaHost 'cs1' and CslaPort 4530, it logs in
        /// to cs1:4530 with the server thumbprint. Exceptions are logged and reported as false.
        /// </summary>
        protected override bool AuthenticateViaCsla()
        {
            bool authenticated = false;
            try
            {
                string thumbprint = this._centralServerSettings.IsGatewayConfiguredRemotely
                                        ? this._centralServerSettings.ClientCertificateThumbprint
                                        : this._centralServerSettings.CertificateThumbprint;

                authenticated = this._cslaHelper.Authenticate(thumbprint, this._centralServerSettings.MobileGateWayHost, this._centralServerSettings.MobileGatewayPort);
            }
            catch (Exception e)
            {
                this._logger.ErrorFormat("GatewaySettings - Exception caught during connection to mobile gateway server via csla. Exception message: {0}, Stack trace: {1}",
                    e.Message, e.StackTrace);
            }

            return authenticated;
        }

        /// <summary>
        /// Called only after a successful login in Reload; errors are logged and treated as not
        /// running.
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
                this._logger.ErrorFormat("GatewaySettings - Exception caught during checking status of mobile gateway server via csla. Exception message: {0}, Stack trace: {1}", e.Message, e.StackTrace);
            }

            return status;
        }

        /// <summary>
        /// For a remote write it fetches the setting by name through CSLA, copies only the value
        /// across and saves it; otherwise it uses the base local save.
        /// </summary>
        protected override void SaveSetting(ISetting setting, IDbConnection connection, IDbTransaction transaction = null)
        {
            // If the remote gateway was reached, we save setting remotely, otherwise locally
            if (this._isAuthenticatedViaCslaRemotely)
            {
                Setting csSetting = Setting.GetSetting(setting.Name);
                csSetting.Value = setting.Value;
                csSetting.Save();
            }
            else
            {
                base.SaveSetting(setting, connection, transaction);
            }
        }

        public override void Flushdata(IDbConnection connection, IDbTransaction transaction = null)
        {
            // The flag is recomputed on every flush, before base.Flushdata, so any SaveSetting
            // call during this flush follows the current login result. A remote gateway that can't
            // be reached now has its writes saved locally, even if Reload read its values
            // remotely.
            this._isAuthenticatedViaCslaRemotely = false;
            if (this._centralServerSettings.IsGatewayConfiguredRemotely)
            {
                this._isAuthenticatedViaCslaRemotely = this.AuthenticateViaCsla();
            }

            base.Flushdata(connection, transaction);
        }
    }
}
