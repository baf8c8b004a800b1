/*
 * Keeps the local port-forwarding rule for MRC traffic and the wizard's communication host and
 * port in line with the chosen MrcForwardingType. SetForwarding is the core: given an open channel
 * to the OTI proxy pairing service, it asks the proxy for its TCP server port and rewrites the
 * rule and communication endpoint for the CentralServer, OTIProxy and Router modes.
 * RestoreForwarding opens that channel itself under the pairing certificate check, and
 * ClearForwarding removes the rule without contacting the proxy. Null arguments throw
 * ArgumentNullException, but later failures are only logged, so callers cannot tell whether
 * forwarding was applied.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;

using TelneLor.Server.Common;
using TelneLor.Server.Common.PortForwarding;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.RoleOTIProxy.PairingService;

namespace TelneLor.Server.ConfigurationWizard.Common.Services
{
    /// <summary>
    /// Adjusts windows port forwarder rules for the mrc communication through the OTI proxy.
    /// </summary>
    public class PortForwarding
    {
        /// <summary>
        /// Clear forwarding on the remote site. 
        /// Setting it back to its local state.
        /// </summary>
        /// <param name="wizardState"></param>
        /// <param name="logger"></param>
        public static void ClearForwarding(ConfigurationWizardState wizardState, ISWLogger logger)
        {
            if (wizardState == null)
            {
                throw new ArgumentNullException("wizardState", "Parameter cannot be null.");                
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger", "Parameter cannot be null.");                
            }
            try
            {
                // this method only resets forwarding from 'Splitted' to 'Local'.
                // if the machine was pre-configured prior to CWT startup, we don't want to clear these settings.
                int mrcListeningPort = wizardState.ServerSettings.MrcListeningPort;
                // Rules are identified by the listening port given as a string; InvariantCulture
                // keeps the digits free of culture-specific formatting.
                var mrcListeningPortStr = mrcListeningPort.ToString(CultureInfo.InvariantCulture);
                var forwarder = new PortForwardConfiguration();
                forwarder.RemovePortForwarding(mrcListeningPortStr);
                // MRC traffic then goes straight to the OTI proxy host, as in the OTIProxy mode of
                // SetForwarding, but with the port read from state rather than asked from the
                // proxy.
                wizardState.ServerSettings.CommunicationHostAddress = wizardState.ServerSettings.OtiProxyCslaHost;
                wizardState.ServerSettings.CommunicationPort = wizardState.ServerSettings.OtiProxySettings.TcpServerPort;
            }
            catch (Exception ex)
            {
                // Errors are logged only; if removing the rule throws, the communication settings
                // keep their previous values.
                logger.Error("Exception occured during clearing mrc forwarding settings.", ex);
            }
        }

        /// <summary>
        /// Restore forwarding on the remote site.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="logger"></param>
        public static void RestoreForwarding(ConfigurationWizardState state, ISWLogger logger)
        {
            if (state == null)
            {
                throw new ArgumentNullException("wizardState", "Parameter cannot be null.");                
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger", "Parameter cannot be null.");                
            }
            
            // The process-wide validation callback is swapped for the pairing check while the
            // channel is open and restored in finally.
            var oldValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
            try
            {
                var pairingServiceUri = PairingClientHelper.GetOtiProxyPairingServiceUri(state);

                ServicePointManager.ServerCertificateValidationCallback
                    = (sender, certificate, chain, errors) => PairingClientHelper.IsTrustedPairingCertificate(certificate, errors);

                using (var proxy = new WcfServiceChannelWrapper<IPairingService>(PairingClientHelper.OtiProxyPairingEndPoint, pairingServiceUri, true))
                {
                    // The channel is disposed when SetForwarding returns; SetForwarding logs its
                    // own errors, so failures reaching this catch come from outside it, such as
                    // creating or disposing the channel.
                    SetForwarding(proxy, state, new PortForwardConfiguration(), logger);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("RestoreForwarding - Exception occured ({0})", ex.Message);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = oldValidationCallback;
            }           
        }

        /// <summary>
        /// Sets the mrc forwarding according to the configured forwarding type.
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="wizardState"></param>
        /// <param name="portForwarder"></param>
        /// <param name="logger"></param>
        public static void SetForwarding(IWcfServiceChannelWrapper<IPairingService> proxy, ConfigurationWizardState wizardState, IPortForwardConfiguration portForwarder, ISWLogger logger)
        {
            if (proxy == null)
            {
                throw new ArgumentNullException("proxy", "Parameter cannot be null.");
            }
            if (wizardState == null)
            {
                throw new ArgumentNullException("wizardState", "Parameter cannot be null.");
            }
            if (portForwarder == null)
            {
                throw new ArgumentNullException("portForwarder", "Parameter cannot be null.");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger", "Parameter cannot be null.");
            }

            try
            {
                // The stored int is cast to the enum; a value matching no case falls to the
                // default branch, whose NotSupportedException is caught below and only logged.
                MrcForwardingType forwardingType = (MrcForwardingType)wizardState.ServerSettings.MrcForwardingType;
                var mrcListeningPortStr = wizardState.ServerSettings.MrcListeningPort.ToString(CultureInfo.InvariantCulture);                
                int otiProxyTcpServerPort;
                switch (forwardingType)
                {
                    case MrcForwardingType.CentralServer:
                        // if IPv6 is not installed, install the IpV6.
                        if (!IpV6Helper.IsIpV6Installed(logger))
                            IpV6Helper.InstallIpV6(logger);
                        // The proxy is asked for its port before any state or rule changes, so a
                        // failed call leaves both untouched.
                        otiProxyTcpServerPort = proxy.Channel.GetTcpServerPortNumber();
                        // Example: listening port 5000, proxy port 6000, proxy host otihost; MRC
                        // clients are told to use the central CSLA host on 6000, and a local rule
                        // forwards 5000 to otihost:6000.
                        wizardState.ServerSettings.CommunicationHostAddress = wizardState.ServerSettings.CslaHost;
                        wizardState.ServerSettings.CommunicationPort = otiProxyTcpServerPort;
                        // Rules on both the original and the current listening port are removed
                        // first, so a rule left on an earlier port does not linger and the new
                        // rule starts from no rule on this port.
                        portForwarder.RemovePortForwarding(wizardState.ServerSettings.OriginalMrcListeningPort.ToString(CultureInfo.InvariantCulture));
                        portForwarder.RemovePortForwarding(mrcListeningPortStr);
                        portForwarder.AddPortForwarding(new PortForward()
                        {
                            ListenPort = mrcListeningPortStr,
                            ConnectAddress = wizardState.ServerSettings.OtiProxyCslaHost,
                            ConnectPort = otiProxyTcpServerPort.ToString(CultureInfo.InvariantCulture)
                        });
                        break;

                    case MrcForwardingType.OTIProxy:
                        otiProxyTcpServerPort = proxy.Channel.GetTcpServerPortNumber();
                        // Clients talk to the proxy directly, so the local forwarding rule is
                        // dropped.
                        wizardState.ServerSettings.CommunicationHostAddress = wizardState.ServerSettings.OtiProxyCslaHost;
                        wizardState.ServerSettings.CommunicationPort = otiProxyTcpServerPort;
                        portForwarder.RemovePortForwarding(mrcListeningPortStr);
                        break;

                    case MrcForwardingType.Router:
                        // Only the local rule is removed; the communication host and port keep
                        // whatever they held.
                        portForwarder.RemovePortForwarding(mrcListeningPortStr);                        
                        break;

                    default:
                        throw new NotSupportedException(@"Unsupported 'MrcForwardingType' enum item.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception occured during setting mrc forwarding settings.", ex);
            }
        }

    }
}
