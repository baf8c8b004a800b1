/*
 * Drives the wizard page where the central server, internet proxy and mobile gateway roles are
 * configured on this machine. Enter subscribes the step's handlers to the view's events and Exit
 * removes them. Between those calls, user actions copy view values into the shared
 * ConfigurationWizard.State. The step then builds ordered lists of commands (stop the service,
 * open the database, pair, save, set up certificates and firewall) and hands them to a
 * FlowExecutor. Most flows end by reloading state, which restarts the service if asked, reloads
 * settings, runs two notification checks and refreshes the view.
 */
using TelneLor.Server.ConfigurationWizard.Common.Commands;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Configuration.Tools.Registry;
using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Command = TelneLor.Server.ConfigurationWizard.Common.Commands;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    public class ComponentConfigurationStep : ConfigurationWizardUIStep
    {
        /// <summary>
        /// Endpoint names handed to the connectivity helper when testing a remote proxy or gateway;
        /// the helper is given only these names, not the addresses behind them.
        /// </summary>
        private const string ProxyEndPoint = "BasicHttpBinding_OtiProxy_IPairingService";
        private const string GatewayEndPoint = "BasicHttpBinding_MobileGateway_IPairingService";
        private TelneLor.Server.Interfaces.ISWLogger _logger;
        /// <summary>
        /// The page this step reads from and writes to; it is also returned by the View override
        /// for the base step.
        /// </summary>
        private IComponentConfigurationView _view;

        public ComponentConfigurationStep(IComponentConfigurationView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            _logger = logger;
            _view = view;
        }

        /// <summary>
        /// Tests the echo service with the proxy host, port and web base URL the view currently
        /// shows. Only a successful test reloads settings, asynchronously and without restarting
        /// the service; a failed test leaves state and view unchanged.
        /// </summary>
        private void TestEchoServiceConnection()
        {
            if (TelneLorServiceConnectivityHelper.TestEchoServiceConnection(_view.InternetProxyHost, _view.InternetProxyPort, _view.WebConnectionBaseUrl, _logger))
            {
                ReloadState(false, true, true);
            }
        }

        /// <summary>
        /// Copies ConfigurationWizard.State into the view in one pass, with no writes back to
        /// state. It is the view's GetComponentsState handler and also runs at the end of
        /// SaveSettings.
        /// </summary>
        private void UpdateComponentsState()
        {
            _view.IsCentralServerEnabled = ConfigurationWizard.State.ServerSettings.RoleConfigurationData.CentralServerData.IsEnabled;
            _view.IsInternetProxyEnabled = ConfigurationWizard.State.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled;
            _view.IsMobileGatewayEnabled = ConfigurationWizard.State.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled;

            _view.IsCentralServerReachable = ConfigurationWizard.State.ServerSettings.IsRunning;
            _view.IsInternetProxyReachable = ConfigurationWizard.State.ServerSettings.OtiProxySettings.IsRunning;
            _view.IsMobileGatewayReachable = ConfigurationWizard.State.ServerSettings.GatewaySettings.IsRunning;

            _view.IsInternetProxyRemotelyConfigured = ConfigurationWizard.State.ServerSettings.IsOtiProxyConfiguredRemotely;
            _view.IsMobileGatewayRemotelyConfigured = ConfigurationWizard.State.ServerSettings.IsGatewayConfiguredRemotely;

            // A local proxy counts as connected only when the proxy role is enabled and a client
            // certificate thumbprint is stored; an empty thumbprint with the role enabled still
            // shows as not connected.
            _view.IsLocalProxyConnectedToCentralServer = ConfigurationWizard.State.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled && !string.IsNullOrEmpty(ConfigurationWizard.State.ServerSettings.ClientCertificateThumbprint);
            _view.IsLocalGatewayConnectedToCentralServer = ConfigurationWizard.State.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled && !string.IsNullOrEmpty(ConfigurationWizard.State.ServerSettings.GatewaySettings.CentralServerCertThumbprint);

            _view.OverridenInternetProxyUrl = ConfigurationWizard.State.ServerSettings.OtiProxySettings.OverridenInternetProxyUrl;

            _view.CentalServerHost = ConfigurationWizard.State.ServerSettings.CslaHost;
            _view.CentalServerPort = ConfigurationWizard.State.ServerSettings.CslaPort;

            _view.CommunicationPort = ConfigurationWizard.State.ServerSettings.CommunicationPort;
            _view.MrcListeningPort = ConfigurationWizard.State.ServerSettings.MrcListeningPort;
            _view.InternetProxyHost = ConfigurationWizard.State.ServerSettings.OtiProxyCslaHost;
            _view.InternetProxyPort = ConfigurationWizard.State.ServerSettings.OtiProxyCslaPort;
            // Verified only when the stored state equals ConnectivityState.Passed; every other
            // stored value shows as not verified.
            _view.ProxySessionUrlVerified = ConfigurationWizard.State.ServerSettings.OtiProxySettings.AgentConnectivityUrlState == (int)ConnectivityState.Passed;

            _view.MobileGatewayHost = ConfigurationWizard.State.ServerSettings.MobileGateWayHost;
            _view.MobileGatewayPort = ConfigurationWizard.State.ServerSettings.MobileGatewayPort;
            // When no gateway settings are loaded, the view shows port 0.
            _view.MobileGatewayCommunicationPort = ConfigurationWizard.State.ServerSettings.GatewaySettings != null ? ConfigurationWizard.State.ServerSettings.GatewaySettings.GatewayPort : 0;

            // When no proxy settings are loaded, the view gets an empty string.
            _view.WebConnectionBaseUrl = ConfigurationWizard.State.ServerSettings.OtiProxySettings != null ? ConfigurationWizard.State.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.ToString() : string.Empty;
        }

        /// <summary>
        /// Saves the central-server view of both remote components and then runs SaveSettings with
        /// pairing off, so the pairing commands are never added from here.
        /// </summary>
        private void SaveCentralServerSettings()
        {
            ConfigurationWizard.State.ServerSettings.IsOtiProxyConfiguredRemotely = _view.IsInternetProxyRemotelyConfigured;
            ConfigurationWizard.State.ServerSettings.CslaHost = _view.CentalServerHost;
            // Convert.ToInt32 throws on a value it cannot convert. The two assignments above have
            // already been written to state by then, and SaveSettings is not reached.
            ConfigurationWizard.State.ServerSettings.CslaPort = Convert.ToInt32(_view.CentalServerPort);
            ConfigurationWizard.State.OtiProxyPairingPassword = _view.InternetProxyPairingPassword;

            ConfigurationWizard.State.ServerSettings.IsGatewayConfiguredRemotely = _view.IsMobileGatewayRemotelyConfigured;
            ConfigurationWizard.State.ServerSettings.MrcListeningPort = _view.MrcListeningPort;

            // The chosen forwarding type is stored first. It is downgraded to OTIProxy below only
            // when CentralServer forwarding needs IPv6 and IPv6 cannot be installed.
            ConfigurationWizard.State.ServerSettings.MrcForwardingType = (int)_view.MrcForwardingType;
            if (_view.MrcForwardingType == TelneLor.Server.Common.PortForwarding.MrcForwardingType.CentralServer
                && !TelneLor.Server.Common.IpV6Helper.IsIpV6Installed(Logger))
            {
                bool isInstallationSuccessful = false;
                // An exception from the installer is logged and treated the same as a false
                // result, so the fallback below still runs and the save goes on.
                try
                {
                    isInstallationSuccessful = TelneLor.Server.Common.IpV6Helper.InstallIpV6(Logger);
                }
                catch (Exception e)
                {
                    Logger.Warn("Exception occured during IPv6 installation.", e);
                }
                if (!isInstallationSuccessful)
                {
                    Logger.Warn("Failed to install IPv6. OTI proxy port forwarding through central server will not be used.");
                    _view.DisplayIPv6Error();
                    ConfigurationWizard.State.ServerSettings.MrcForwardingType = (int)TelneLor.Server.Common.PortForwarding.MrcForwardingType.OTIProxy;
                }
            }

            // A remote proxy keeps its host and port. For a local proxy, the communication port
            // and the proxy's TCP server port are both set to the MRC listening port, so it
            // listens where MRC traffic is expected.
            if (_view.IsInternetProxyRemotelyConfigured)
            {
                ConfigurationWizard.State.ServerSettings.OtiProxyCslaHost = _view.InternetProxyHost;
                ConfigurationWizard.State.ServerSettings.OtiProxyCslaPort = _view.InternetProxyPort;
            }
            else
            {
                ConfigurationWizard.State.ServerSettings.CommunicationPort = _view.MrcListeningPort;
                ConfigurationWizard.State.ServerSettings.OtiProxySettings.TcpServerPort = _view.MrcListeningPort;
            }

            // Gateway host and port are saved only for a remote gateway; for a local one the
            // previously stored values are kept.
            if (_view.IsMobileGatewayRemotelyConfigured)
            {
                ConfigurationWizard.State.ServerSettings.MobileGateWayHost = _view.MobileGatewayHost;
                ConfigurationWizard.State.ServerSettings.MobileGatewayPort = _view.MobileGatewayPort;
            }

            SaveSettings();
        }

        /// <summary>
        /// Saves the proxy panel and passes doPairing on as the proxy pairing flag, with gateway
        /// pairing off. Pairing still happens only when the proxy is marked as remote.
        /// </summary>
        private void SaveInternetProxySettings(bool doPairing)
        {
            ConfigurationWizard.State.ServerSettings.IsOtiProxyConfiguredRemotely = _view.IsInternetProxyRemotelyConfigured;
            ConfigurationWizard.State.ServerSettings.OtiProxyCslaHost = _view.InternetProxyHost;
            ConfigurationWizard.State.ServerSettings.OtiProxyCslaPort = Convert.ToInt32(_view.InternetProxyPort);

            // The same port is written to the general communication port and to the proxy's TCP
            // server port, keeping the two equal.
            ConfigurationWizard.State.ServerSettings.CommunicationPort = _view.CommunicationPort;
            ConfigurationWizard.State.ServerSettings.OtiProxySettings.TcpServerPort = _view.CommunicationPort;
            if (_view.IsCentralServerEnabled)
            {
                // When the central server role is on here, the MRC listening port follows the
                // communication port. For example, entering 5000 sets all three ports to 5000.
                ConfigurationWizard.State.ServerSettings.MrcListeningPort = _view.CommunicationPort;
            }

            ConfigurationWizard.State.ServerSettings.MrcForwardingType = (int) _view.MrcForwardingType;
            // Same IPv6 check and OTIProxy fallback as in SaveCentralServerSettings.
            if (_view.MrcForwardingType == TelneLor.Server.Common.PortForwarding.MrcForwardingType.CentralServer 
                && !TelneLor.Server.Common.IpV6Helper.IsIpV6Installed(Logger))
            {
                bool isInstallationSuccessful = false;
                try
                {
                    isInstallationSuccessful = TelneLor.Server.Common.IpV6Helper.InstallIpV6(Logger);
                }
                catch (Exception e)
                {
                    Logger.Warn("Exception occured during IPv6 installation.", e);
                }
                if (!isInstallationSuccessful)
                {
                    Logger.Warn("Failed to install IPv6. OTI proxy port forwarding through central server will not be used.");
                    _view.DisplayIPv6Error();
                    ConfigurationWizard.State.ServerSettings.MrcForwardingType = (int)TelneLor.Server.Common.PortForwarding.MrcForwardingType.OTIProxy;
                }
            }

            Uri webConnectionBaseUrl;
            if (!string.IsNullOrEmpty(_view.WebConnectionBaseUrl) && Uri.TryCreate(_view.WebConnectionBaseUrl, UriKind.Absolute, out webConnectionBaseUrl))
            {
                // An empty or malformed URL keeps the previously stored base URL instead of clearing it.
                ConfigurationWizard.State.ServerSettings.OtiProxySettings.WebConnectionBaseUrl = webConnectionBaseUrl;
            }

            // The pairing password goes into the wizard state, not ServerSettings. The pairing
            // command added by SaveSettings uses that state.
            ConfigurationWizard.State.OtiProxyPairingPassword = _view.InternetProxyPairingPassword;

            SaveSettings(doPairing, false);
        }

        /// <summary>
        /// Saves the gateway panel and passes doPairing on as the gateway pairing flag, with proxy
        /// pairing off.
        /// </summary>
        private void SaveMobileGatewaySettings(bool doPairing)
        {
            ConfigurationWizard.State.ServerSettings.IsGatewayConfiguredRemotely = _view.IsMobileGatewayRemotelyConfigured;
            ConfigurationWizard.State.ServerSettings.MobileGateWayHost = _view.MobileGatewayHost;
            ConfigurationWizard.State.ServerSettings.MobileGatewayPort = _view.MobileGatewayPort;
            ConfigurationWizard.State.ServerSettings.GatewaySettings.GatewayPort = _view.MobileGatewayCommunicationPort;

            ConfigurationWizard.State.MobileGatewayPairingPassword = _view.MobileGatewayPairingPassword;

            SaveSettings(false, doPairing);
        }

        /// <summary>
        /// Builds one ordered command list and starts it in the background. The list always stops
        /// the service, opens the database, sets up port forwarding, saves, sets up the certificate
        /// and sets firewall rules. Pairing commands are added after the database step and before
        /// forwarding. For example, a proxy save with pairing, for a remote proxy whose state shows
        /// it running, gives eight commands: stop, database, unpair proxy, pair proxy, restore
        /// forwarding, save, certificate, firewall.
        /// </summary>
        private void SaveSettings(bool allowProxyPairing = false, bool allowGatewayPairing = false)
        {
            IList<BaseCommand> commands = new List<BaseCommand>();

            commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Stop, ConfigurationWizard.State, _logger));
            commands.Add(new CreateDatabaseConnectionCommand(true, ConfigurationWizard.State, _logger));

            // Pairing needs both the caller's flag and the remote setting in the view; a local
            // proxy is never paired here.
            if (allowProxyPairing && _view.IsInternetProxyRemotelyConfigured)
            {
                // A proxy that the state shows as running is unpaired first, so the new pairing
                // replaces the old one.
                if(ConfigurationWizard.State.ServerSettings.OtiProxySettings.IsRunning)
                {
                    commands.Add(new UnpairComponentsCommand(ServerComponent.OtiProxy, ConfigurationWizard.State, _logger));
                }

                commands.Add(new PairServerAndOtiProxyCommand(ConfigurationWizard.State, _logger));
            }

            if (allowGatewayPairing && _view.IsMobileGatewayRemotelyConfigured)
            {
                if (ConfigurationWizard.State.ServerSettings.GatewaySettings.IsRunning)
                {
                    commands.Add(new UnpairComponentsCommand(ServerComponent.MobileGateway, ConfigurationWizard.State, _logger));
                }

                commands.Add(new PairMobileGatewayAndCentralServerCommand(ConfigurationWizard.State, _logger));
            }

            // Forwarding is restored for a remote proxy and cleared for a local one, on every
            // save, whether or not pairing ran.
            if (_view.IsInternetProxyRemotelyConfigured)
            {
                commands.Add(new SetupPortForwardingCommand(SetupPortForwardingCommand.PortForwardinAction.RestoreForwarding, ConfigurationWizard.State, _logger));
            }
            else
            {
                commands.Add(new SetupPortForwardingCommand(SetupPortForwardingCommand.PortForwardinAction.ClearForwarding, ConfigurationWizard.State, _logger));
            }

            commands.Add(new SaveSettingsCommand(ConfigurationWizard.State, _logger));

            commands.Add(new SetupCertificateCommand(ConfigurationWizard.State, _logger));
            commands.Add(new SetupWindowsFirewallRulesCommand(ConfigurationWizard.State, _logger));

            // The executor receives three callbacks: a reload that restarts the service and
            // reloads settings synchronously, a call that shows the progress bar, and the view's
            // HideProgressBar.
            try
            {
                var flowExecutor = new FlowExecutor(commands, Logger,
                                                () =>
                                                    {
                                                        ReloadState(true, true, false);
                                                    }, 
                                                () => 
                                                    {
                                                        _view.ShowProgressBar(false);
                                                    }, 
                                                    _view.HideProgressBar);

                // The view's cancel action, action count and progress and exception reporting are
                // wired to this executor before it starts, and replace those of any earlier
                // executor.
                _view.CancelCurrentAction = new Action(flowExecutor.Cancel);
                _view.ActionsCount = flowExecutor.ActionsCount;
                flowExecutor.ReportProgress = _view.ReportProgress;
                flowExecutor.ReportException = _view.ReportException;
                flowExecutor.ExecuteAsync();
            }
            catch (Exception ex)
            {
                _logger.Error("ComponentConfigurationStep.SaveInternetProxySettings(): Failed to execute commands list. Performing rollback.", ex);
                commands.ToList().ForEach(i => i.Rollback());
                _logger.Info("ComponentConfigurationStep.SaveInternetProxySettings(): Rollback successfuly performed for all commands in the list.");
                throw;
            }

            // Runs as soon as ExecuteAsync returns, so the view is refilled from state as it
            // stands at that moment.
            UpdateComponentsState();
        }

        /// <summary>
        /// Handler for the view's proxy test: passes the given host, port and password to the
        /// helper with the proxy endpoint name and returns its result unchanged.
        /// </summary>
        private ConnectionResult View_TestInternetProxyConnection(string host, int port, string pairingPassowrd)
        {
            return TelneLorServiceConnectivityHelper.TestOtiProxyConnection(host, port, ProxyEndPoint, pairingPassowrd, _logger);
        }

        private ConnectionResult View_TestMobileGatewayConnection(string host, int port, string pairingPassword)
        {
            return TelneLorServiceConnectivityHelper.TestMobileGatewayConnection(host, port, GatewayEndPoint, pairingPassword, _logger);
        }

        /// <summary>
        /// Returns an empty list when the server is not installed or no roles are requested.
        /// Otherwise it returns a fixed eleven-command sequence. The local role configuration gets
        /// only the role names, while ManageComponentsCommand gets the name-to-true map.
        /// </summary>
        private IList<BaseCommand> GetTurnOnCommandsList(IDictionary<string, bool> rolesTurnOnOffActions, ConfigurationWizardState state)
        {
            IList<BaseCommand> commands = new List<BaseCommand>();

            if (state.InstalledComponents.IsServerInstalled)
            {
                if(rolesTurnOnOffActions.Count > 0)
                {
                    commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Stop, state, Logger));
                    commands.Add(new CreateDatabaseConnectionCommand(true, state, Logger));
                    commands.Add(new ReadRoleConfigurationCommand(state, Logger));
                    commands.Add(new ConfigureLocalRoleCommand(rolesTurnOnOffActions.Select(x => x.Key).ToList(), state, Logger));
                    commands.Add(new ManageComponentsCommand(rolesTurnOnOffActions, state, Logger));
                    commands.Add(new SetupCertificateCommand(state, Logger));
                    commands.Add(new CreateAdminUserCommand(state, Logger));
                    commands.Add(new CreateDefaultConsoleUserCommand(state, Logger));
                    commands.Add(new SaveSettingsCommand(ConfigurationWizard.State, Logger));
                    commands.Add(new SetupWindowsFirewallRulesCommand(state, Logger));

                    // Licensing is set to Standalone as the last step of every turn-on sequence.
                    commands.Add(new SetConsolesLicensingCommand(state, Logger, LicenseMode.Standalone));

                }

            }

            return commands;
        }

        /// <summary>
        /// Returns an empty list when the server is not installed or no roles are given. The other
        /// results depend on which roles are being turned off.
        /// </summary>
        private IList<BaseCommand> GetTurnOffCommandsList(IDictionary<string, bool> rolesTurnOnOffActions, ConfigurationWizardState state)
        {
            IList<BaseCommand> commands = new List<BaseCommand>();

            if (state.InstalledComponents.IsServerInstalled)
            {
                if(rolesTurnOnOffActions.Count > 0)
                {
                    // Turning off a gateway or proxy that is configured remotely only disconnects
                    // the requested roles and returns early. For example, turning off OtiProxy
                    // while it is remote gives the disconnect sequence, with no
                    // ManageComponentsCommand.
                    if ((rolesTurnOnOffActions.ContainsKey(TelneLor.Server.Common.CommonConstants.MobileGateWayTypeName) && state.ServerSettings.IsGatewayConfiguredRemotely)
                        || (rolesTurnOnOffActions.ContainsKey(TelneLor.Server.Common.CommonConstants.OtiProxyTypeName) && state.ServerSettings.IsOtiProxyConfiguredRemotely))
                    {
                        commands = GetDisconnectCommandsList(rolesTurnOnOffActions.Keys.ToList(), state);
                        return commands;
                    }

                    // Turning off the central server first unpairs and disconnects every remote
                    // component that depended on it. With both remote, this adds unpair proxy,
                    // unpair gateway and a disconnect of both names, before the service is
                    // stopped.
                    if (rolesTurnOnOffActions.ContainsKey(TelneLor.Server.Common.CommonConstants.CentralServerTypeName))
                    {
                        List<string> rolesToDisconnect = new List<string>();

                        if (state.ServerSettings.IsOtiProxyConfiguredRemotely)
                        {
                            commands.Add(new UnpairComponentsCommand(ServerComponent.OtiProxy, state, _logger));
                            
                            rolesToDisconnect.Add(TelneLor.Server.Common.CommonConstants.OtiProxyTypeName);
                        }

                        if (state.ServerSettings.IsGatewayConfiguredRemotely)
                        {
                            commands.Add(new UnpairComponentsCommand(ServerComponent.MobileGateway, state, _logger));
                          
                            rolesToDisconnect.Add(TelneLor.Server.Common.CommonConstants.MobileGateWayTypeName);
                        }

                        // The disconnect command is added even when no component is remote, in
                        // which case it gets an empty list.
                        commands.Add(new DisconnectComponentCommand(rolesToDisconnect, state, _logger));
                    }

                    // The common tail stops the service, opens the database, applies the turn-off
                    // map (every value false), saves and updates firewall rules.
                    commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Stop, state, Logger));
                    commands.Add(new CreateDatabaseConnectionCommand(true, state, Logger));
                    commands.Add(new ManageComponentsCommand(rolesTurnOnOffActions, state, Logger));
                    commands.Add(new SaveSettingsCommand(state, Logger));
                    commands.Add(new SetupWindowsFirewallRulesCommand(state, Logger));
                }
            }

            return commands;
        }

        /// <summary>
        /// Builds the disconnect sequence: stop, database, unpair the gateway and then the proxy if
        /// named, disconnect the named roles, save and firewall. Names other than the two component
        /// constants are still passed on to DisconnectComponentCommand.
        /// </summary>
        private IList<BaseCommand> GetDisconnectCommandsList(IList<string> rolesToDisconnect, ConfigurationWizardState state)
        {
            IList<BaseCommand> commands = new List<BaseCommand>();

            commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Stop, state, _logger));
            commands.Add(new CreateDatabaseConnectionCommand(true, state, _logger));

            if (rolesToDisconnect.Contains(TelneLor.Server.Common.CommonConstants.MobileGateWayTypeName))
            {
                commands.Add(new UnpairComponentsCommand(ServerComponent.MobileGateway, state, _logger));
            }

            if (rolesToDisconnect.Contains(TelneLor.Server.Common.CommonConstants.OtiProxyTypeName))
            {
                commands.Add(new UnpairComponentsCommand(ServerComponent.OtiProxy, state, _logger));
            }

            commands.Add(new DisconnectComponentCommand(rolesToDisconnect, state, _logger));
            commands.Add(new SaveSettingsCommand(state, _logger));
            commands.Add(new SetupWindowsFirewallRulesCommand(state, Logger));

            return commands;
        }


        /// <summary>
        /// Splits one request from the view into three flows by target state. For example, {central
        /// server: TurnedOn, proxy: TurnedOff, gateway: Disconnected} starts a turn-on flow for the
        /// central server, a turn-off flow for the proxy and a disconnect flow for the gateway.
        /// They start in that order, each through ExecuteAsync.
        /// </summary>
        private void SwitchRoleState(IDictionary<string, RoleState> rolesActions)
        {
            EnableRoles(rolesActions);
            DisableRoles(rolesActions);
            DisconnectRoles(rolesActions);
        }

        private void DisconnectRoles(IDictionary<string, RoleState> rolesActions)
        {
            // Only roles mapped to RoleState.Disconnected are picked; with none, nothing starts
            // and the view's executor wiring is left untouched.
            var rolesToDisconnect = rolesActions.Where(x => x.Value == RoleState.Disconnected).Select(x => x.Key).ToList();

            if (rolesToDisconnect.Any())
            {
                var commands = GetDisconnectCommandsList(rolesToDisconnect, ConfigurationWizard.State);

                var flowExecutor = new FlowExecutor(commands, Logger,
                                            () => ReloadState(true, true, false),
                                            () =>
                                            {
                                                _view.ShowProgressBar(false);
                                            },
                                            _view.HideProgressBar);

                _view.CancelCurrentAction = new Action(flowExecutor.Cancel);
                _view.ActionsCount = flowExecutor.ActionsCount;
                flowExecutor.ReportProgress = _view.ReportProgress;
                flowExecutor.ReportException = _view.ReportException;
                flowExecutor.ExecuteAsync();
            }
        }

        private void DisableRoles(IDictionary<string, RoleState> rolesActions)
        {
            // Roles mapped to TurnedOff become a name-to-false map, which is the form
            // ManageComponentsCommand takes.
            var rolesTurnOffActions = rolesActions.Where(x => x.Value == RoleState.TurnedOff).ToDictionary(x => x.Key, y => false);

            if (rolesTurnOffActions.Any())
            {
                var commands = GetTurnOffCommandsList(rolesTurnOffActions, ConfigurationWizard.State);

                var flowExecutor = new FlowExecutor(commands, Logger,
                                                    () => ReloadState(true, true, false),
                                                    () =>
                                                        {
                                                            _view.ShowProgressBar(false);
                                                        },
                                                    _view.HideProgressBar);

                _view.CancelCurrentAction = new Action(flowExecutor.Cancel);
                _view.ActionsCount = flowExecutor.ActionsCount;
                flowExecutor.ReportProgress = _view.ReportProgress;
                flowExecutor.ReportException = _view.ReportException;
                flowExecutor.ExecuteAsync();
            }
        }

        private void EnableRoles(IDictionary<string, RoleState> rolesActions)
        {
            // Roles mapped to TurnedOn become a name-to-true map; the turn-on list uses both the
            // names and the map.
            var rolesTurnOnActions = rolesActions.Where(x => x.Value == RoleState.TurnedOn).ToDictionary(x => x.Key, y => true);

            if (rolesTurnOnActions.Any())
            {
                var commands = GetTurnOnCommandsList(rolesTurnOnActions, ConfigurationWizard.State);

                var flowExecutor = new FlowExecutor(commands, Logger,
                                            () => ReloadState(true, true, false),
                                            () =>
                                            {
                                                _view.ShowProgressBar(false);
                                            },
                                            _view.HideProgressBar);

                _view.CancelCurrentAction = new Action(flowExecutor.Cancel);
                _view.ActionsCount = flowExecutor.ActionsCount;
                flowExecutor.ReportProgress = _view.ReportProgress;
                flowExecutor.ReportException = _view.ReportException;
                flowExecutor.ExecuteAsync();
            }
        }

        /// <summary>
        /// Adds a restart command when restartService is set. Loading settings reopens the database
        /// with false, where save flows pass true. The sequential form runs with no progress
        /// callbacks and finishes before the two notification checks. The async form shows the
        /// progress bar, and in it the checks run right after the load is started. The view
        /// refreshes through OnWorkComplete.
        /// </summary>
        private void ReloadState(bool restartService, bool reloadSettings, bool async = false)
        {
            var commands = new List<BaseCommand>();

            if (restartService)
            {
                commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Restart, ConfigurationWizard.State, _logger));
            }

            if (reloadSettings)
            {
                commands.Add(new CreateDatabaseConnectionCommand(false, ConfigurationWizard.State, _logger));
                commands.Add(new LoadSettingsCommand(ConfigurationWizard.State, _logger));

                var flowExecutor = async ? 
                    new FlowExecutor(commands, Logger, null, () => { _view.ShowProgressBar(true); }, _view.HideProgressBar) :
                    new FlowExecutor(commands, Logger, null, null, null);

                _view.CancelCurrentAction = new Action(flowExecutor.Cancel);
                flowExecutor.ReportException = _view.ReportException;
                flowExecutor.OnWorkComplete = _view.RefreshView;

                if (async)
                    flowExecutor.ExecuteAsync();
                else
                    flowExecutor.Execute();

                // Both notification checks run after every settings reload, in this order: URL
                // change first, then the unknown certificate.
                NotifyUserAboutUrlChange();
                NotifyUserAboutUnknownCertificateChange();
            }
        }

        /// <summary>
        /// Runs a synchronous three-step flow: open the database, run the base URL change
        /// notification, and save state. It takes no view callbacks and has no progress display.
        /// </summary>
        private void NotifyUserAboutUrlChange()
        {
            var commands = new List<BaseCommand>();
            commands.Clear();

            commands.Add(new CreateDatabaseConnectionCommand(true, ConfigurationWizard.State, Logger));
            commands.Add(new NotifyBaseUrlChangedCommand(ConfigurationWizard.State, _logger));
            commands.Add(new SaveSettingsCommand(ConfigurationWizard.State, _logger));

            var flowExecutor = new FlowExecutor(commands, Logger, null, null, null);

            flowExecutor.Execute();
        }

        /// <summary>
        /// The notification command is given the view's callbacks for the unknown-certificate
        /// message and the restart question. It is kept in a local variable so its NeedRestart
        /// result can be read after the synchronous run.
        /// </summary>
        private void NotifyUserAboutUnknownCertificateChange()
        {
            var commands = new List<BaseCommand>();

            var notifyUnknownCertificateIsUsedCommand = new NotifyUnknownCertificateIsUsedCommand(_view.NotifyAboutUnknownCerificate, _view.AskToRestart, ConfigurationWizard.State, _logger);

            commands.Add(new CreateDatabaseConnectionCommand(true, ConfigurationWizard.State, Logger));
            commands.Add(notifyUnknownCertificateIsUsedCommand);
            commands.Add(new SaveSettingsCommand(ConfigurationWizard.State, _logger));

            var flowExecutor = new FlowExecutor(commands, Logger, null, null, null);

            flowExecutor.Execute();

            // When a restart is needed, the service is restarted and settings reloaded
            // asynchronously. That reload runs both notification checks again.
            if (notifyUnknownCertificateIsUsedCommand.NeedRestart)
            {
                ReloadState(true, true, true);
            }
        }

        /// <summary>
        /// Every event subscription here must have a matching removal in Exit; otherwise
        /// re-entering the page would attach each handler twice.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            _view.GetComponentsState += UpdateComponentsState;

            _view.UpdateNow += TestEchoServiceConnection;

            _view.SaveCentralServerSettings += SaveCentralServerSettings;
            _view.SaveInternetProxySettings += SaveInternetProxySettings;
            _view.SaveMobileGatewaySettings += SaveMobileGatewaySettings;

            _view.TestInternetProxyConnection += View_TestInternetProxyConnection;
            _view.TestMobileGatewayConnection += View_TestMobileGatewayConnection;
            _view.ExecuteSwitchRoleState += SwitchRoleState;
            // ExecuteExitCommands and ReloadState are assigned rather than subscribed, so each
            // Enter replaces them, and Exit does not reset them. The view's ReloadState reloads
            // without a restart and with the sequential flow.
            _view.ExecuteExitCommands = () =>
                {
                    /* do nothing */
                };
            
            _view.ReloadState =
                () => ReloadState(false, true);

            // Starts the first settings load asynchronously, without restarting the service, so
            // the page fills in once the load completes.
            ReloadState(false, true, true);
        }

        /// <summary>
        /// Detaches the same handlers Enter attached, so a step that has left no longer reacts to
        /// the page.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            _view.GetComponentsState -= UpdateComponentsState;

            _view.UpdateNow -= TestEchoServiceConnection;

            _view.SaveCentralServerSettings -= SaveCentralServerSettings;
            _view.SaveInternetProxySettings -= SaveInternetProxySettings;
            _view.SaveMobileGatewaySettings -= SaveMobileGatewaySettings;

            _view.TestInternetProxyConnection -= View_TestInternetProxyConnection;
            _view.TestMobileGatewayConnection -= View_TestMobileGatewayConnection;
            _view.ExecuteSwitchRoleState -= SwitchRoleState;
        }

        protected override IBaseView View
        {
            get { return _view; }
        }
    }
}
