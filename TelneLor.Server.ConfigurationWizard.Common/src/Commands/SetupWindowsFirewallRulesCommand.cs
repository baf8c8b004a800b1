/*
 * Moves the Windows firewall rules from the originally configured server ports to the ports the
 * current role configuration needs. Execute closes the original ports and then opens the new ones,
 * keeping both lists in fields so Rollback can reverse the change. Both steps act only when the
 * server is installed and the firewall is enabled. GetNewPorts reads RoleConfigurationData, so
 * that data must be in the state before Execute runs.
 */
using TelneLor.Server.Configuration.Tools.WindowsFirewallManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Command to open Windows firewall ports using <c>WindowsFirewallManager</c> class.
    /// </summary>
    internal sealed class SetupWindowsFirewallRulesCommand : BaseCommand
    {
        #region Private Fields
        /// <summary>
        /// Kept ports for rollback.
        /// </summary>
        private List<int> _lastClosedPorts;

        /// <summary>
        /// New ports for rollback.
        /// </summary>
        private List<int> _lastOpenedPorts;
        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of SetupWindowsFirewallRulesCommand.
        /// </summary>
        /// <param name="state">Wizard state</param>
        /// <param name="logger">The logger used for writing of Error messages.</param>
        internal SetupWindowsFirewallRulesCommand(ConfigurationWizardState state, ISWLogger logger) :
            base(state, logger)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This method opens firewall ports.
        /// </summary>
        public override void Execute()
        {
            _log.Info("OpenWindowsFirewallPortsCommand: Execute method called.");

            ExecutionSuccess = false;

            try
            {
                // InstalledComponents is used without a null check here; a null value throws, and
                // the catch below turns that into a failed result.
                if (_state.InstalledComponents.IsServerInstalled)
                {
                    if (WindowsFirewallManager.IsFirewallEnabled())
                    {
                        // The original ports are closed before GetNewPorts runs. If
                        // RoleConfigurationData is null, GetNewPorts throws and those ports stay
                        // closed until Rollback reopens them from this list.
                        _lastClosedPorts = GetOriginalPorts();

                        // Closing before opening keeps a port that is in both lists open: an
                        // unchanged CSLA port 5000 is closed here and then opened again below.
                        _lastClosedPorts.ForEach(WindowsFirewallManager.CloseOpenedPort);

                        _lastOpenedPorts = GetNewPorts();

                        _lastOpenedPorts.ForEach(
                            (int port) => { WindowsFirewallManager.GloballyOpenPort(TelneLorServerFriendlyName, port); }
                        );
                    }

                    // Runs even when the firewall is disabled, but not when the server is not
                    // installed.
                    base.Execute();
                }
            }
            catch (Exception exception)
            {
                _log.ErrorFormat("OpenWindowsFirewallPortsCommand: Exception caught during method execute. Exception message: {0}, Stack trace: {1}.",
                    exception.Message, exception.StackTrace);

                ExecutionSuccess = false;
                LastException = exception;

                return;
            }

            ExecutionSuccess = true;
            _log.Info("OpenWindowsFirewallPortsCommand: Execute method executed sucessfully.");
        }

        private List<int> GetOriginalPorts()
        {
            List<int> possiblePorts = new List<int>
            {
                _state.ServerSettings.OriginalCslaPort,
                _state.ServerSettings.OriginalMrcListeningPort,
                _state.ServerSettings.OtiProxySettings.OriginalTcpServerPort,
                _state.ServerSettings.OtiProxySettings.OriginalWebConnectionBaseUrlPort,
                _state.ServerSettings.GatewaySettings.OriginalGatewayPort
            };

            // Duplicates are removed, so a port shared by two settings is closed only once.
            return possiblePorts.Distinct().ToList();
        }

        private List<int> GetNewPorts()
        {
            List<int> possiblePorts = new List<int>();

            // Any one of the three roles needs the CSLA port.
            if (_state.ServerSettings.RoleConfigurationData.CentralServerData.IsEnabled ||
                _state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled ||
                _state.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled)
            {
                possiblePorts.Add(_state.ServerSettings.CslaPort);
            }

            // The MRC listening port is opened only when the central server role is enabled and
            // MRC forwarding is set to the central server type.
            if (_state.ServerSettings.RoleConfigurationData.CentralServerData.IsEnabled &&
                _state.ServerSettings.MrcForwardingType == (int)TelneLor.Server.Common.PortForwarding.MrcForwardingType.CentralServer)
            {
                possiblePorts.Add(_state.ServerSettings.MrcListeningPort);
            }

            if (_state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled)
            {
                // The OTI proxy role needs both its TCP server port and the port taken from its
                // web connection base URL.
                possiblePorts.Add(_state.ServerSettings.OtiProxySettings.TcpServerPort);
                possiblePorts.Add(_state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port);
            }

            if (_state.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled)
            {
                possiblePorts.Add(_state.ServerSettings.GatewaySettings.GatewayPort);
            }

            // If no role is enabled, the list is empty and no port is opened.
            return possiblePorts.Distinct().ToList();
        }

        /// <summary>
        /// Rolls back all firewall chagnes.
        /// </summary>
        public override void Rollback()
        {
            _log.Info("OpenWindowsFirewallPortsCommand: Rollback method called.");

            try
            {
                if (_state.InstalledComponents.IsServerInstalled)
                {
                    if (WindowsFirewallManager.IsFirewallEnabled())
                    {
                        // The null checks cover a Rollback after an Execute that threw before a
                        // list was assigned or that skipped the firewall branch.
                        if (_lastOpenedPorts != null)
                        {
                            _lastOpenedPorts.ForEach(WindowsFirewallManager.CloseOpenedPort);
                        }

                        if (_lastClosedPorts != null)
                        {
                            // Ports are reopened after the new ones are closed, so a port in both
                            // lists is open again when Rollback ends.
                            _lastClosedPorts.ForEach((int port) => { WindowsFirewallManager.GloballyOpenPort(TelneLorServerFriendlyName, port); });
                        }
                    }

                    base.Rollback();
                }
            }
            catch (Exception exception)
            {
                // Rollback logs and swallows exceptions and does not change ExecutionSuccess or
                // LastException.
                _log.ErrorFormat("OpenWindowsFirewallPortsCommand: Exception caught during method rollback. Exception message: {0}, Stack trace: {1}.",
                    exception.Message, exception.StackTrace);
            }

            _log.Info("OpenWindowsFirewallPortsCommand: Rollback method called successfully.");
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The firewall name for TelneLor server
        /// </summary>
        private static readonly string TelneLorServerFriendlyName = "TelneLor Server";
        #endregion
    }

}
