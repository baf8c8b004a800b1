/*
 * Fills in the shared wizard state's server settings for each requested local role, using defaults
 * where a role's settings have not been initialized yet. Execute first resolves the machine's
 * external address and the host name, and counts how many of the three roles are already enabled.
 * It then walks the role names, setting the WCF host and port, the TCP and web connection values
 * and the certificate thumbprints, and it restores or clears port forwarding through
 * PortForwarding. The outcome is reported through ExecutionSuccess and LastException rather than
 * by throwing. Rollback and SaveState are inherited and do nothing, so values written before a
 * failure stay in the state.
 */
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.Tools.MachineAddress;
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Command for configuration Local Server role.
    /// </summary>
    internal sealed class ConfigureLocalRoleCommand : BaseCommand
    {
        /// <summary>
        /// Passed as the fallback value to the external address lookup.
        /// </summary>
        private const string DefaultServerExternalAddress = "127.0.0.1";
        private const int DefaultTcpServerPort = 6132;
        /// <summary>
        /// Format pattern whose placeholder receives the resolved external address when the OTIP
        /// web connection base URL is built.
        /// </summary>
        private const string DefaultWebConnectionBaseUrl = "https://{0}";
        private const string DefaultServerHostName = "localhost";
        private const int DefaultWcfPort = 6133;
        private const int DefaultAgentConnectivityUrlStateValue = 0;
        /// <summary>
        /// Role type names, each compared case-insensitively with the common constants; names that
        /// match none of them are skipped. A null list makes the loop throw, and the catch turns
        /// that into a failed execution.
        /// </summary>
        private IList<string> _rolesToConfigure = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rolesToConfigure"></param>
        /// <param name="state"></param>
        /// <param name="logger"></param>
        internal ConfigureLocalRoleCommand(IList<string> rolesToConfigure, ConfigurationWizardState state, ISWLogger logger) : base(state, logger)
        {
            _rolesToConfigure = rolesToConfigure;
        }

        /// <summary>
        /// Execute action
        /// </summary>
        public override void Execute()
        {
            _log.Info(nameof(ConfigureLocalRoleCommand) + ": " + "Execute method called.");
            ExecutionSuccess = false;

            try
            {
                // Resolved once before the loop, so every iteration uses the same address; only
                // the OTIP branch uses it.
                string externalIpAddress = MachineAddressHelper.GetLocalMachineExtenralIpAddressViaDns(DefaultServerExternalAddress, _log);

                // A null or empty host name falls back to "localhost".
                string serverHostName = string.IsNullOrEmpty(_state.HostName) ? DefaultServerHostName : _state.HostName;

                // Counts the enabled roles before any change is made. When it stays 0, that is one
                // of the conditions for writing the default WCF host and port below.
                int activeRoleCounter = 0;
                if (_state.ServerSettings.RoleConfigurationData.CentralServerData.IsEnabled)
                {
                    activeRoleCounter++;
                }

                if (_state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled)
                {
                    activeRoleCounter++;
                }

                if (_state.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled)
                {
                    activeRoleCounter++;
                }

                foreach (var role in _rolesToConfigure)
                {
                    // Configure WCF port.
                    if (activeRoleCounter == 0 && 
                        !_state.ServerSettings.RoleConfigurationData.CentralServerData.IsInitialized && 
                        !_state.ServerSettings.RoleConfigurationData.OtiProxyData.IsInitialized &&
                        !_state.ServerSettings.RoleConfigurationData.MobileGatewayData.IsInitialized)
                    {
                        // This only happens on a fresh setup, where no role is enabled and none is
                        // initialized. Example: with an empty HostName and nothing enabled or
                        // initialized, CslaHost becomes "localhost" and CslaPort becomes 6133. The
                        // check does not depend on the current role, so it gives the same result
                        // on every pass.
                        _state.ServerSettings.CslaHost = serverHostName;
                        _state.ServerSettings.CslaPort = DefaultWcfPort;
                    }   

                    if (string.Equals(role, TelneLor.Server.Common.CommonConstants.CentralServerTypeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //Configure Central Server
                        if (_state.ServerSettings.IsOtiProxyConfiguredRemotely)
                        {
                            // When OTIP is configured remotely, no ports are copied here.
                            PortForwarding.RestoreForwarding(_state, _log);   
                        }
                        else
                        {
                            // If OTIP is enabled and does not have any configs stored to the db, then configure.
                            // For backwards compatibility, we'll also configure the TCP port if these settings don't exist in the db.
                            if (_state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled && 
                                !_state.ServerSettings.RoleConfigurationData.OtiProxyData.IsInitialized)
                            {
                                // OTIP's stored TCP server port becomes both CommunicationPort and
                                // MrcListeningPort.
                                _state.ServerSettings.CommunicationPort = _state.ServerSettings.OtiProxySettings.TcpServerPort;
                                _state.ServerSettings.MrcListeningPort = _state.ServerSettings.OtiProxySettings.TcpServerPort;
                            }

                            // Runs whenever OTIP is not configured remotely, whether or not the
                            // ports were copied above.
                            PortForwarding.ClearForwarding(_state, _log);
                        }
                    }
                    else if (string.Equals(role, TelneLor.Server.Common.CommonConstants.OtiProxyTypeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //Config OTIP
                        if (!_state.ServerSettings.RoleConfigurationData.OtiProxyData.IsInitialized)
                        {
                            // Copies CslaHost, which on a fresh setup was set from serverHostName
                            // earlier in this same pass. All three ports get 6132, and
                            // AgentConnectivityUrlState gets 0.
                            _state.ServerSettings.CommunicationHostAddress = _state.ServerSettings.CslaHost;
                            _state.ServerSettings.CommunicationPort = DefaultTcpServerPort;
                            _state.ServerSettings.MrcListeningPort = DefaultTcpServerPort;
                            _state.ServerSettings.OtiProxySettings.TcpServerPort = DefaultTcpServerPort;
                            _state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl = new Uri(string.Format(DefaultWebConnectionBaseUrl, externalIpAddress));
                            _state.ServerSettings.OtiProxySettings.AgentConnectivityUrlState = DefaultAgentConnectivityUrlStateValue;
                        }

                        // Cleared whether or not the OTIP defaults were applied above.
                        _state.ServerSettings.ClientCertificateThumbprint = string.Empty;
                        PortForwarding.ClearForwarding(_state, _log);
                    }
                    else if (string.Equals(role, TelneLor.Server.Common.CommonConstants.MobileGateWayTypeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //Config MoG
                        _state.ServerSettings.GatewaySettings.CentralServerCertThumbprint = string.Empty;
                    }
                }

                // BaseCommand.Execute is empty, so reaching it only means every role was processed
                // without an exception.
                base.Execute();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(nameof(ConfigureLocalRoleCommand) + ": " +
                    "Exception caught during execute method. Exception message:{0}, Stack trace: {1}.", 
                    ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                // The exception is kept for the caller, and returning here skips setting the
                // success flag and writing the success log line.
                LastException = ex;
                return;
            }

            ExecutionSuccess = true;
            _log.Info(nameof(ConfigureLocalRoleCommand) + ": " + "Execute method called successfully.");
        }
    }
}
