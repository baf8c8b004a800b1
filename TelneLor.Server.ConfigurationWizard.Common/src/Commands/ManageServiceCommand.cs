/*
 * Starts, stops or restarts the server service through TelneLorServiceHelper, according to the
 * action chosen at construction, and Rollback undoes Start or Stop by doing the opposite. Both
 * methods act only when the server is installed. Start and Restart additionally require at least
 * one of the three roles to be enabled, which AnyRoleEnabled checks against the shared role
 * configuration. Execute reports its outcome through ExecutionSuccess and LastException, while
 * Rollback only logs errors.
 */
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.Tools.Configuration;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Command for stopping and starting TelneLor Server Service.
    /// </summary>
    sealed internal class ManageServiceCommand : BaseCommand
    {
        /// <summary>
        /// ManageServiceAction enumerator
        /// </summary>
        internal enum ManageServiceAction
        {
            Start,
            Stop,
            Restart,
            /// <summary>
            /// This is the default value of _action and has no case in either switch, so a command
            /// built with it only logs and reports success.
            /// </summary>
            Undefined
        }

        private ManageServiceAction _action = ManageServiceAction.Undefined;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="serviceAction">Action for managing service</param>
        /// <param name="state">State of the wizard</param>
        /// <param name="logger">Logger for logging</param>
        internal ManageServiceCommand(ManageServiceAction serviceAction, ConfigurationWizardState state, ISWLogger logger) : base(state, logger)
        {
            _action = serviceAction;
        }

        /// <summary>
        /// Execute action.
        /// </summary>
        public override void Execute()
        {
            _log.Info(nameof(ManageServiceCommand) + ": " + "Execute method called.");
            ExecutionSuccess = false;

            try
            {
                if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    switch (_action)
                    {
                        case ManageServiceAction.Start:
                            {
                                // Start server only if at least one role is enabled.
                                if (AnyRoleEnabled())
                                {
                                    // With all roles disabled, Start is skipped without any
                                    // message and the command still reports success.
                                    TelneLorServiceHelper.StartService(_log);
                                }

                                break;
                            }
                        case ManageServiceAction.Stop:
                            {
                                // Stop does not check the roles, so the service can be stopped
                                // even when no role is enabled.
                                TelneLorServiceHelper.StopService(_log);
                                break;
                            }
                        case ManageServiceAction.Restart:
                            {
                                if (AnyRoleEnabled())
                                {
                                    TelneLorServiceHelper.RestartService(_log);
                                }
                                break;
                            }
                    }

                    // Also reached without any service call when Undefined was chosen, or when no
                    // role is enabled for Start or Restart.
                    base.Execute();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(nameof(ManageServiceCommand) + ": " +
                    "Exception caught during execute method. Exception message:{0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }

            // Also reached when the server is not installed and nothing was attempted.
            ExecutionSuccess = true;
            _log.Info(nameof(ManageServiceCommand) + ": " + "Execute method called successfully.");
        }

        /// <summary>
        /// Rollback method.
        /// </summary>
        public override void Rollback()
        {
            _log.Info(nameof(ManageServiceCommand) + ": " + "Rollback method called.");
            try
            {
                if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    switch (_action)
                    {
                        case ManageServiceAction.Start:
                            {
                                // Rolling back Start stops the service even if Execute skipped the
                                // start because no role was enabled.
                                TelneLorServiceHelper.StopService(_log);
                                break;
                            }
                        case ManageServiceAction.Stop:
                            {
                                // Starts the service without the role check that Execute uses.
                                TelneLorServiceHelper.StartService(_log);
                                break;
                            }
                        case ManageServiceAction.Restart:
                            {
                                // Restart is not undone here, so rolling it back leaves the
                                // service as it is.
                                break;
                            }
                    }

                    base.Rollback();
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, and the final info message is written in
                // either case.
                _log.ErrorFormat(nameof(ManageServiceCommand) + ": " +
                    "Exception caught during rollback method. Exception message:{0}, Stack trace: {1}", ex.Message, ex.StackTrace);
            }

            _log.Info(nameof(ManageServiceCommand) + ": " + "Rollback method called successfully.");
        }

        /// <summary>
        /// Returns dtetermination if any role is enabled.
        /// </summary>
        /// <returns></returns>
        private bool AnyRoleEnabled()
        {
            // Returns false when RoleConfigurationData is null, and otherwise true if any one of
            // the central server, OTIP or mobile gateway roles is enabled. Example: with only
            // MobileGatewayData.IsEnabled set, the result is true.
            return (_state.ServerSettings.RoleConfigurationData != null &&
                (_state.ServerSettings.RoleConfigurationData.CentralServerData.IsEnabled ||
                 _state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled ||
                 _state.ServerSettings.RoleConfigurationData.MobileGatewayData.IsEnabled));
        }
    }
}
