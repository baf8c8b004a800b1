/*
 * Applies enable/disable instructions for the central server, OTIP and mobile gateway roles to the
 * shared role configuration. It then saves that configuration through the connection and
 * transaction held in the wizard state, which CreateDatabaseConnectionCommand sets up, so that
 * command has to run first. Disabling a role also clears related state: port forwarding for the
 * central server, and the remotely-configured flag for the other two roles. Rollback reverts
 * nothing.
 */
using System;
using System.Collections.Generic;
using TelneLor.Server.Common;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.Tools.Configuration;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Command that manages components.
    /// </summary>
    sealed internal class ManageComponentsCommand : BaseCommand
    {
        /// <summary>
        /// Keys are role type names compared case-insensitively, and each value becomes that role's
        /// new IsEnabled. Keys that match no role are ignored, and the configuration is still saved
        /// after the loop.
        /// </summary>
        private IDictionary<string, bool> _changeStateInstructions;

        /// <summary>
        /// Command constructor.
        /// </summary>
        /// <param name="changeStateInstructions">List of the components that should be managed. If "true" value is passed for any key, state will be changed to active. In "false" state will be changed to inactive.</param>
        /// <param name="state">State of the wizard.</param>
        /// <param name="logger">Logger.</param>
        internal ManageComponentsCommand(IDictionary<string, bool> changeStateInstructions, ConfigurationWizardState state, ISWLogger logger) : base(state, logger)
        {
            _changeStateInstructions = changeStateInstructions;
        }

        /// <summary>
        /// Execute command. 
        /// </summary>
        public override void Execute()
        {
            _log.Info(nameof(ManageComponentsCommand) + ": " + "Execute method called.");
            ExecutionSuccess = false;

            try
            {
                if (_state.ServerSettings.RoleConfigurationData != null && 
                    _state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    // If several keys match the same role, for example keys that differ only in
                    // case, the last one enumerated decides that role's state.
                    foreach (var key in _changeStateInstructions)
                    {
                        if (string.Equals(key.Key, CommonConstants.CentralServerTypeName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _state.ServerSettings.RoleConfigurationData.CentralServerData.IsEnabled = key.Value;

                            // If the central server is being disabled, clear port forwarding.
                            if (!key.Value)
                            {
                                // Enabling the central server does not restore forwarding here;
                                // only disabling it changes forwarding.
                                PortForwarding.ClearForwarding(_state, _log);
                            }
                        }
                        else if (string.Equals(key.Key, CommonConstants.OtiProxyTypeName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled = key.Value;

                            if (!key.Value)
                            {
                                // key.Value is always false in this branch, so this clears the
                                // flag, while enabling leaves it as it was. Example: an entry
                                // mapping OtiProxyTypeName to false sets both
                                // OtiProxyData.IsEnabled and IsOtiProxyConfiguredRemotely to
                                // false.
                                _state.ServerSettings.IsOtiProxyConfiguredRemotely = key.Value;
                            }
                        }
                        else if (string.Equals(key.Key, CommonConstants.MobileGateWayTypeName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _state.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled = key.Value;

                            if (!key.Value)
                            {
                                // Same rule as for OTIP: disabling clears
                                // IsGatewayConfiguredRemotely, and enabling leaves it unchanged.
                                _state.ServerSettings.IsGatewayConfiguredRemotely = key.Value;
                            }
                        }
                    }

                    // Update state of the components in database.
                    RoleConfiguration.SaveRoleConfiguration(_state.ServerSettings.RoleConfigurationData, _state.DbConnection, _state.Transaction);

                    // Reached only after the save has succeeded; an exception from the save goes
                    // to the catch and marks the command as failed, with the in-memory flag
                    // changes already made.
                    base.Execute();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(nameof(ManageComponentsCommand) + ": " +
                    "Exception caught during execute method. Exception message:{0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }

            // If the guard fails, all changes and the save are skipped, but the command still
            // reports success.
            ExecutionSuccess = true;
            _log.Info(nameof(ManageComponentsCommand) + ": " + "Execute method called successfully.");
        }

        /// <summary>
        /// Rollback
        /// </summary>
        public override void Rollback()
        {
            _log.Info(nameof(ManageComponentsCommand) + ": " + "Rollback method called.");
            try
            {
                // BaseCommand.Rollback is empty, so the changed flags, the cleared forwarding and
                // anything already written by the save all stay as they are.
                if (_state.ServerSettings.RoleConfigurationData != null && 
                    _state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    // can't rollback changes because we are only changing their state in db.
                    // restart is required if you want to get the past state.
                    base.Rollback();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(
                    nameof(ManageComponentsCommand) + ": " +
                    "Exception caught during rollaback method. Exception message:{0}, Stack trace: {1}", ex.Message, ex.StackTrace);
            }

            _log.Info(nameof(ManageComponentsCommand) + ": " + "Rollback method called successfully.");
        }
    }
}
