/*
 * Turns off the remotely-configured and enabled flags for the named OTIP and mobile gateway roles
 * on the shared wizard state. Nothing happens unless role configuration data exists and the server
 * is installed, yet Execute still ends with ExecutionSuccess set to true in that case. Only the
 * ServerSettings object held in the state is changed here, and Rollback undoes nothing.
 */
using TelneLor.Server.Common;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Command that disconnects component.
    /// </summary>
    sealed internal class DisconnectComponentCommand : BaseCommand
    {
        /// <summary>
        /// Role type names matched case-insensitively; the central server name and any unknown
        /// names are ignored.
        /// </summary>
        private IList<string> _componentsToDisconnect;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="componentsToDisconnect">List of the components that should be disconnected.</param>
        /// <param name="state">Current state of the wizard.</param>
        /// <param name="logger">Logger.</param>
        public DisconnectComponentCommand(IList<string> componentsToDisconnect, ConfigurationWizardState state, ISWLogger logger) : base(state, logger)
        {
            _componentsToDisconnect = componentsToDisconnect;
        }

        /// <summary>
        /// Execute command
        /// </summary>
        public override void Execute()
        {
            _log.Info(nameof(DisconnectComponentCommand) + ": " + "Execute method called.");
            ExecutionSuccess = false;

            try
            {
                // ServerSettings itself is read before these checks, so a null ServerSettings ends
                // in the catch with a failed execution.
                if (_state.ServerSettings.RoleConfigurationData != null && 
                    _state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    foreach (var component in _componentsToDisconnect)
                    {
                        if (string.Equals(component, TelneLor.Server.Common.CommonConstants.OtiProxyTypeName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Example: for the OTIP name, IsOtiProxyConfiguredRemotely and
                            // OtiProxyData.IsEnabled both become false. A name listed twice just
                            // repeats the same assignments.
                            _state.ServerSettings.IsOtiProxyConfiguredRemotely = false;
                            _state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled = false;
                        }
                        else if (string.Equals(component, TelneLor.Server.Common.CommonConstants.MobileGateWayTypeName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _state.ServerSettings.IsGatewayConfiguredRemotely = false;
                            _state.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled = false;
                        }
                    }

                    // Reached only when the guard passes; an empty list still reaches this point.
                    base.Execute();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(nameof(DisconnectComponentCommand) + ": " +
                    "Exception caught during execute method. Exception message:{0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }

            // Also reached when the guard fails, so a skipped disconnect counts as success.
            ExecutionSuccess = true;
            _log.Info(nameof(DisconnectComponentCommand) + ": " + "Execute method called successfully.");
        }

        /// <summary>
        /// Rollback command.
        /// </summary>
        public override void Rollback()
        {
            _log.Info(nameof(DisconnectComponentCommand) + ": " + "Rollback method called.");

            try
            {
                // Same guard as Execute. BaseCommand.Rollback is empty, so this method only logs,
                // and errors from the guard's property reads are logged but not rethrown.
                if (_state.ServerSettings.RoleConfigurationData != null &&
                    _state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    // can't rollback changes because we are only deleting the key from db.
                    // restart is required if you want to get the past state.
                    base.Rollback();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(
                    nameof(DisconnectComponentCommand) + ": " +
                    "Exception caught during rollaback method. Exception message:{0}, Stack trace: {1}", ex.Message, ex.StackTrace);
            }

            _log.Info(nameof(DisconnectComponentCommand) + ": " + "Rollback method called successfully.");
        }
    }
}
