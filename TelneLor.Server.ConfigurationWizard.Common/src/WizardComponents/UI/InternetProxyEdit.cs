/*
 * Holds connection-edit settings for the proxy and runs live connectivity tests against the
 * caller-set Host and ServicesPort. The plain test checks the proxy through a fixed service name.
 * The URL overload combines that result with an echo-service check of the internet session URL.
 * The password overload runs a connection test that also sends the pairing password. Other
 * properties are plain get/set values for the edit form.
 */
using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;
using System;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI
{
    public class InternetProxyEdit : IEditConnection
    {
        /// <summary>
        /// Service name passed to both the connectivity test and the password test.
        /// </summary>
        private readonly String ServiceName = "BasicHttpBinding_OtiProxy_IPairingService";

        public ISWLogger Logger
        {
            get;
            set;
        }

        public string FormName
        {
            get;
            set;
        }

        public string LabelText
        {
            get;
            set;
        }

        public Boolean InternetSessionPanelShow
        {
            get;
            set;
        }

        public Boolean TestBtnPanelShow
        {
            get;
            set;
        }

        public String WebConnectionBaseUrl
        {
            get;
            set;
        }

        public string HelpFilePath
        {
            get;
            set;
        }

        public string HelpTopicIndex
        {
            get;
            set;
        }

        public String Host
        {
            get;
            set;
        }

        public Int32 ServicesPort
        {
            get;
            set;
        }

        public Int32 CommunicationPort
        {
            get;
            set;
        }

        public String OverridenInternetSessionUrl
        {
            get;
            set;
        }

        public ServerComponent EditConnectionType
        {
            get
            {
                return ServerComponent.OtiProxy;
            }
        }

        public Action Save
        {
            get;
            set;
        }

        public ConnectionResult TestConnection()
        {
            var connectionResult = TelneLorServiceConnectivityHelper.TestOtiProxyConnectivity(this.Host, this.ServicesPort, ServiceName, this.Logger);

            return connectionResult;
        }

        /// <summary>
        /// Combines two checks. Proxy Success with echo failing gives UrlInvalid|Fail. A proxy
        /// result R other than Success with echo passing gives R|Fail. Both failing gives
        /// R|UrlInvalid|Fail. Only both passing gives Success. internetSessionUrl must not be null,
        /// since ToString is called on it.
        /// </summary>
        public ConnectionResult TestConnection(Uri internetSessionUrl)
        {
            var connectionResult = this.TestConnection();
            // The echo check runs even when the proxy check already failed, so both outcomes feed
            // the combined result.
            var echoResult = TelneLorServiceConnectivityHelper.TestEchoServiceConnection(this.Host, this.ServicesPort, internetSessionUrl.ToString(), this.Logger);

            if (!echoResult && connectionResult == ConnectionResult.Success)
                connectionResult = ConnectionResult.UrlInvalid | ConnectionResult.Fail;
            else if (echoResult && connectionResult != ConnectionResult.Success)
                connectionResult = connectionResult | ConnectionResult.Fail;
            else if (!echoResult && connectionResult != ConnectionResult.Success)
                connectionResult = connectionResult | ConnectionResult.UrlInvalid | ConnectionResult.Fail;
            else
                connectionResult = ConnectionResult.Success;

            return connectionResult;
        }

        public ConnectionResult TestConnection(string pairingPassword)
        {
            var connectionResult = TelneLorServiceConnectivityHelper.TestOtiProxyConnection(Host, ServicesPort, ServiceName, pairingPassword, this.Logger);
            return connectionResult;
        }
    }
}
