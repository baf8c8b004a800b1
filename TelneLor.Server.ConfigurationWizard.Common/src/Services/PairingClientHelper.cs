/*
 * Pairs and unpairs this server with two remote components, the OTI proxy and the mobile gateway,
 * over their HTTPS pairing services. Pairing builds the service URI from host and port in the
 * wizard state and hands it, with the component's pairing password, endpoint name and a success
 * callback, to PairInternally; the callbacks then update the shared ConfigurationWizardState.
 * Unpairing calls UnpairServer with a password derived from this server's certificate thumbprint
 * and removes the returned certificate from the machine Root store. During each remote call the
 * process-wide certificate validation callback is swapped for IsTrustedPairingCertificate and
 * restored afterwards.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using TelneLor.Server.Common;
using TelneLor.Server.Common.PortForwarding;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.Shared;

using OtiProxyPairingService = TelneLor.Server.ServiceContracts.RoleOTIProxy.PairingService.IPairingService;
using MobileGatewayPairingService = TelneLor.Server.ServiceContracts.RoleMobileGateway.PairingService.IPairingService;

namespace TelneLor.Server.ConfigurationWizard.Common.Services
{
    public static partial class PairingClientHelper
    {
        /// <summary>
        /// Endpoint names passed with the URI to PairInternally or WcfServiceChannelWrapper;
        /// PortForwarding reuses the OTI proxy one.
        /// </summary>
        public const string OtiProxyPairingEndPoint = "BasicHttpBinding_OtiProxy_IPairingService";
        public const string MobileGatewayPairingEndPoint = "BasicHttpBinding_MobileGateway_IPairingService";

        #region Pairing

        public static void PairOtiProxy(ConfigurationWizardState state, ISWLogger logger)
        {
            var pairingServiceUri = GetOtiProxyPairingServiceUri(state);

            PairInternally<OtiProxyPairingService>(state, state.OtiProxyPairingPassword, pairingServiceUri,
                                           OtiProxyPairingEndPoint, OtiProxyPairedSuccessAction, logger);
        }

        public static Uri GetOtiProxyPairingServiceUri(TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement.ConfigurationWizardState state)
        {
            var pairingServiceUri = new UriBuilder("https",
                                      state.ServerSettings.OtiProxyCslaHost,
                                      state.ServerSettings.OtiProxyCslaPort,
                                      CommonConstants.OtiProxyPairingServiceEndPointPath).Uri;
            return pairingServiceUri;
        }

        /// <summary>
        /// Success callback for the OTI proxy: applies MRC port forwarding through the open proxy
        /// channel, then flags the proxy as configured remotely. SetForwarding logs its errors
        /// instead of throwing, so the flag is set even when forwarding was not applied.
        /// </summary>
        static void OtiProxyPairedSuccessAction(WcfServiceChannelWrapper<OtiProxyPairingService> proxy,
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement.ConfigurationWizardState state, X509Certificate2 serviceCertificate, ISWLogger logger)
        {
            PortForwarding.SetForwarding(proxy, state, new PortForwardConfiguration(), logger);

            state.ServerSettings.IsOtiProxyConfiguredRemotely = true;
        }


        public static void PairMobileGateway(ConfigurationWizardState state, ISWLogger logger)
        {
            var pairingServiceUri = GetMobileGatewayPairingServiceUri(state);

            PairInternally<MobileGatewayPairingService>(state, state.MobileGatewayPairingPassword, pairingServiceUri,
                                           MobileGatewayPairingEndPoint, MobileGatewayPairedSuccessAction, logger);
        }

        private static Uri GetMobileGatewayPairingServiceUri(TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement.ConfigurationWizardState state)
        {
            var pairingServiceUri = new UriBuilder("https",
                                      state.ServerSettings.MobileGateWayHost,
                                      state.ServerSettings.MobileGatewayPort,
                                      CommonConstants.MobileGatewayPairingServiceEndPointPath).Uri;
            return pairingServiceUri;
        }

        /// <summary>
        /// Success callback for the gateway: state changes only when a service certificate arrived;
        /// its thumbprint becomes the client certificate thumbprint and the gateway is pointed at
        /// this server's CSLA host and port. With a null certificate nothing is recorded and the
        /// gateway is not flagged as configured.
        /// </summary>
        static void MobileGatewayPairedSuccessAction(WcfServiceChannelWrapper<MobileGatewayPairingService> proxy,
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement.ConfigurationWizardState state, X509Certificate2 serviceCertificate, ISWLogger logger)
        {
            if (serviceCertificate != null)
            {
                state.ServerSettings.ClientCertificateThumbprint = serviceCertificate.Thumbprint;
                state.ServerSettings.GatewaySettings.CentralServerHost = state.ServerSettings.CslaHost;
                state.ServerSettings.GatewaySettings.CentralServerPort = state.ServerSettings.CslaPort;
                state.ServerSettings.IsGatewayConfiguredRemotely = true;
            }
        }


        #endregion

        #region Unpairing

        /// <summary>
        /// The remote call is made only while the proxy is running; the local flag and port
        /// forwarding are reset whether or not it ran, but not when the remote call throws, since
        /// the exception is rethrown after logging.
        /// </summary>
        public static void UnpairOtiProxy(ConfigurationWizardState state, ISWLogger logger)
        {
            // remote unpair OtiProxy
            if (state.ServerSettings.OtiProxySettings.IsRunning)
            {
                // ServicePointManager's callback is process-wide, so the previous one is captured
                // here and put back in finally even on failure.
                var oldValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
                try
                {
                    var pairingServiceUri = GetOtiProxyPairingServiceUri(state);

                    ServicePointManager.ServerCertificateValidationCallback
                        = (sender, certificate, chain, errors) => IsTrustedPairingCertificate(certificate, errors);

                    // The password comes from this server's own certificate thumbprint, not from
                    // OtiProxyPairingPassword used when pairing.
                    var pairingPass = CertificateValidation.ComputeCertificatePassword(state.ServerSettings.CertificateThumbprint);
                    using (var proxy = new WcfServiceChannelWrapper<OtiProxyPairingService>(OtiProxyPairingEndPoint, pairingServiceUri, true))
                    {                        
                        // When UnpairServer returns a non-empty thumbprint, that certificate is
                        // deleted from the LocalMachine Root store; null or empty deletes nothing.
                        var pairedCertificateThumbprint = ((IPairingServiceBase)proxy.Channel).UnpairServer(pairingPass);

                        if (!string.IsNullOrEmpty(pairedCertificateThumbprint))
                        {
                            CertificateValidation.DeleteCertificateByThumbprint(pairedCertificateThumbprint, StoreName.Root, StoreLocation.LocalMachine);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("UnpairOtiProxy - Exception occured ({0})", ex.Message);
                    throw;
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback = oldValidationCallback;
                }
            }

            state.ServerSettings.IsOtiProxyConfiguredRemotely = false;

            // clear port forwarding data
            PortForwarding.ClearForwarding(state, logger);
        }

        /// <summary>
        /// Unlike UnpairOtiProxy, everything here, including clearing the client thumbprint and the
        /// remote flag, happens only while the gateway is running, and no port forwarding is
        /// touched.
        /// </summary>
        public static void UnpairMobileGateway(ConfigurationWizardState state, ISWLogger logger)
        {
            // remote unpair MobileGateway
            if (state.ServerSettings.GatewaySettings.IsRunning)
            {
                var oldValidationCallback = ServicePointManager.ServerCertificateValidationCallback;

                try
                {
                    var pairingServiceUri = GetMobileGatewayPairingServiceUri(state);

                    ServicePointManager.ServerCertificateValidationCallback
                        = (sender, certificate, chain, errors) => IsTrustedPairingCertificate(certificate, errors);
                    using (var proxy = new WcfServiceChannelWrapper<MobileGatewayPairingService>(MobileGatewayPairingEndPoint, pairingServiceUri, true))
                    {
                        var pairingPass = CertificateValidation.ComputeCertificatePassword(state.ServerSettings.CertificateThumbprint);
                        var pairedCertificateThumbprint = ((IPairingServiceBase)proxy.Channel).UnpairServer(pairingPass);

                        if (!string.IsNullOrEmpty(pairedCertificateThumbprint))
                        {
                            CertificateValidation.DeleteCertificateByThumbprint(pairedCertificateThumbprint, StoreName.Root, StoreLocation.LocalMachine);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("UnpairMobileGateway - Exception occured ({0})", ex.Message);
                    throw;
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback = oldValidationCallback;
                }

                // Reached only when the remote unpair succeeded, since a failure rethrows before
                // this point.
                state.ServerSettings.ClientCertificateThumbprint = string.Empty;
                state.ServerSettings.IsGatewayConfiguredRemotely = false;
            }
        }

        /// <summary>
        /// Accepts a server certificate when the chain validated without errors, or, despite
        /// errors, when the same certificate, matched by thumbprint, is in the LocalMachine Root
        /// store; a null certificate with errors is rejected.
        /// </summary>
        internal static bool IsTrustedPairingCertificate(X509Certificate certificate, SslPolicyErrors errors)
        {
            // A paired component's certificate is in the machine's Root store, where pairing put it.
            return errors == SslPolicyErrors.None || (certificate != null &&
                CertificateValidation.GetCertificateByThumbprint(new X509Certificate2(certificate).Thumbprint, StoreName.Root, StoreLocation.LocalMachine) != null);
        }

        #endregion
    }
}
