/*
 * Tests whether remote pairing and pingback endpoints answer. It builds an https address from a
 * host, a port and a fixed endpoint path, then calls one check method over a
 * WcfServiceChannelWrapper channel. The four public pairing tests differ only in the service
 * interface, the endpoint path and the lambda they pass down. TestAndValidateConnection validates
 * input and builds the URI, then TestConnection opens the channel, runs the lambda and maps its
 * bool or exception to a ConnectionResult. TestEchoServiceConnection takes its own path, asking
 * the pingback service to reach a URL and reducing the JSON status it returns to a bool.
 */
namespace TelneLor.Server.Configuration.Tools.Services
{
    using TelneLor.Server.Common;
    using TelneLor.Server.Common.WcfServiceHelpers;
    using TelneLor.Server.Common.WebConnectionHelpers;
    using TelneLor.Server.Interfaces;
    using TelneLor.Server.RoleOTIProxy.Common.Pingback;
    using TelneLor.Server.ServiceContracts.RoleOTIProxy.PingbackService;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using MobileGatewayPairingService = TelneLor.Server.ServiceContracts.RoleMobileGateway.PairingService.IPairingService;
    using OtiProxyPairingService = TelneLor.Server.ServiceContracts.RoleOTIProxy.PairingService.IPairingService;

    /// <summary>
    /// Checks pairing services and the internet proxy over HTTPS WCF channels and maps the outcome
    /// to a ConnectionResult or a bool.
    /// </summary>
    public static class TelneLorServiceConnectivityHelper
    {
        /// <summary>
        /// Sends the pairing password to the OTI proxy pairing service, so a false reply becomes
        /// PairingPasswordInvalid.
        /// </summary>
        public static ConnectionResult TestOtiProxyConnection(string hostName, int port, string endPointName, string pairingPassword, ISWLogger logger)
        {
            return TestAndValidateConnection<OtiProxyPairingService>(hostName, port, endPointName, CommonConstants.OtiProxyPairingServiceEndPointPath,
                (chanel) => chanel.CheckConnectionWithPassword(pairingPassword), logger);
        }

        /// <summary>
        /// Calls CheckConnectivity without a password, yet TestConnection still maps a false reply
        /// to PairingPasswordInvalid, so callers get that value even though no password was sent.
        /// </summary>
        public static ConnectionResult TestOtiProxyConnectivity(string hostName, int port, string endPointName, ISWLogger logger)
        {
            return TestAndValidateConnection<OtiProxyPairingService>(hostName, port, endPointName, CommonConstants.OtiProxyPairingServiceEndPointPath,
                (chanel) => chanel.CheckConnectivity(), logger);
        }

        /// <summary>
        /// Works like TestOtiProxyConnection, but against the mobile gateway contract and its own
        /// endpoint path.
        /// </summary>
        public static ConnectionResult TestMobileGatewayConnection(string hostName, int port, string endPointName, string pairingPassword, ISWLogger logger)
        {
            return TestAndValidateConnection<MobileGatewayPairingService>(hostName, port, endPointName, CommonConstants.MobileGatewayPairingServiceEndPointPath,
                (chanel) => chanel.CheckConnectionWithPassword(pairingPassword), logger);
        }

        /// <summary>
        /// Password-free check against the mobile gateway, whose results map as in
        /// TestOtiProxyConnectivity.
        /// </summary>
        public static ConnectionResult TestMobileGatewayConnectivity(string hostName, int port, string endPointName, ISWLogger logger)
        {
            return TestAndValidateConnection<MobileGatewayPairingService>(hostName, port, endPointName, CommonConstants.MobileGatewayPairingServiceEndPointPath,
                (chanel) => chanel.CheckConnectivity(), logger);
        }

        private static ConnectionResult TestAndValidateConnection<T>(string hostName, int port, string endPointName, string endpointPath, Func<T, bool> methodCaller, ISWLogger logger) where T : class
        {
            if (string.IsNullOrWhiteSpace(hostName))
            {
                logger.Warn("TestAndValidateConnection - Host address is not set");
                return ConnectionResult.IpInvalidOrNotAvailable;
            }
            // Port 0 passes this range check.
            if (port < 0 || port > 65535)
            {
                logger.WarnFormat("TestAndValidateConnection - Host port '{0}' is not within expected range <0, 65535>", port);
                return ConnectionResult.PortInvalidOrNotAvailable;
            }

            Uri uri = null;
            // A string that Uri.TryCreate rejects yields Fail here before any channel is opened.
            if (!Uri.TryCreate(string.Format("https://{0}:{1}/{2}", hostName, port, endpointPath), UriKind.RelativeOrAbsolute, out uri))
            {
                logger.WarnFormat("TestAndValidateConnection - Unable to build target service url (https://{0}:{1}/{2})", hostName, port, endpointPath);
                return ConnectionResult.Fail;
            }

            // The endpoint name is passed through unchanged as the first argument of the channel
            // wrapper.
            return TestConnection(endPointName, uri, methodCaller, logger);
        }

        /// <summary>
        /// Both the try and catch branches assign status, so it is always set when the using block
        /// disposes the wrapper and the method returns.
        /// </summary>
        private static ConnectionResult TestConnection<T>(string name, Uri uri, Func<T, bool> methodCaller,  ISWLogger logger) where T : class
        {
            ConnectionResult status;
            using (var service = new WcfServiceChannelWrapper<T>(name, uri, true))
            {
                try
                {
                    // The lambda receives the channel proxy and makes the actual remote call, so
                    // any exception it throws lands in the catch below.
                    var isTestSuccess = methodCaller(service.Channel);
                    // A call that returns false is reported as an authentication error; transport
                    // failures are handled in the catch block instead.
                    status = isTestSuccess ? ConnectionResult.Success : ConnectionResult.PairingPasswordInvalid;

                    if (!isTestSuccess)
                    {
                        logger.Warn("TestConnection - Retrieved FALSE as a result of test connection method call - pairing password is not valid");
                    }
                }
                catch (Exception ex)
                {
                    logger.WarnFormat("TestConnection - Error '{0}' occured when calling test connection method", ex.Message);
                    // Exceptions return several flags combined, so callers must test the flags
                    // rather than compare for equality.
                    status = ConnectionResult.Fail | ConnectionResult.IpInvalidOrNotAvailable | ConnectionResult.PortInvalidOrNotAvailable;
                }
            }

            return status;
        }

        /// <summary>
        /// Returns true only when the pingback service reports Ok, and every input or call problem
        /// yields false instead of an exception. Unlike TestAndValidateConnection, host and port
        /// are not range-checked here, and only URI parsing guards them.
        /// </summary>
        public static bool TestEchoServiceConnection(string host, int port, string internetSessionUrl, ISWLogger logger)
        {
            // The session URL is converted to the web agent URL that the proxy is asked to reach.
            if (string.IsNullOrWhiteSpace(internetSessionUrl) || 
                !WebConnectionUrlHelper.TryGetWebAgentConnectionUrl(internetSessionUrl, out string targetUrl))
            {
                logger.ErrorFormat("TestEchoServiceConnection - Unable to build target service url {0}", internetSessionUrl);
                return false;
            }

            Uri uri = null;

            // The session URL check above runs first, so a bad session URL returns before this URI
            // is built or any channel opens.
            if (!Uri.TryCreate(string.Format("https://{0}:{1}/{2}", host, port, CommonConstants.PingbackServiceEndPointPath),
                UriKind.RelativeOrAbsolute, out uri))
            {
                logger.WarnFormat("TestEchoServiceConnection - Unable to build target service url (https://{0}:{1}/{2})", host, port, CommonConstants.PingbackServiceEndPointPath);
                return false;
            }

            // The binding name is fixed here, whereas TestConnection takes it from the caller.
            using (var service = new WcfServiceChannelWrapper<IPingbackService>("BasicHttpBinding_OtiProxy_IPingbackService", uri, true))
            {
                try
                {
                    // The proxy receives targetUrl, the converted web agent URL, and replies with
                    // a JSON string.
                    var response = service.Channel.CheckOtiProxyConnectivity(targetUrl);
                    // A null or malformed response makes responseMessage null or throws; in both
                    // cases the catch block returns false.
                    var responseMessage = JsonConvert.DeserializeObject<PingbackResponseMessage>(response);

                    // Only Ok counts as success; every other status, including ones added later,
                    // gives false.
                    switch (responseMessage.StatusCode)
                    {
                        case PingbackStatusCode.Ok:
                            return true;
                        case PingbackStatusCode.SessionNotExists:
                        case PingbackStatusCode.EchoServiceUnreachable:
                        case PingbackStatusCode.ErrorAuthenticating:
                        default:
                            logger.WarnFormat("TestEchoServiceConnection - Faulty status code '{0}' obtained when checking Internet Proxy connectivity", responseMessage.StatusCode);
                            return false;
                    }
                }
                catch (Exception ex)
                {
                    // Deserialization, channel and remote-call exceptions all end here and return
                    // false after logging.
                    logger.WarnFormat("TestEchoServiceConnection - Error '{0}' occured when checking Internet Proxy connectivity", ex.Message);
                    return false;
                }
            }
        }
    }
}
