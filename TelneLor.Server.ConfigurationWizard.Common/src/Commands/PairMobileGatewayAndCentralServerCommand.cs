using System;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.Services;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Represents the command that is responsible to pair the mobile gateway and central server when the components are remotely installed.
    /// </summary>
    internal sealed class PairMobileGatewayAndCentralServerCommand : BaseCommand
    {
        /// <summary>
        /// Initializes a new instance of the PairMobileGatewayAndCentralServerCommand class.
        /// </summary>
        /// <param name="state">The state object that is supposed to be used while executing the command.</param>
        /// <param name="logger">Instance of ISWLogger that should be used to log the activities.</param>
        internal PairMobileGatewayAndCentralServerCommand(ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
        }

        /// <summary>
        /// Executes the current command by pairing the central server and mobile gateway when the server role is remotely installed.
        /// </summary>
        public override void Execute()
        {
            _log.Info("PairMobileGatewayAndCentralServerCommand: Execute method called.");

            ExecutionSuccess = false;
            try
            {
                // The flag is set before the installed check. It therefore ends true even when
                // InstalledComponents is null or the server is not installed and no pairing
                // happens.
                _state.ServerSettings.IsGatewayConfiguredRemotely = true;

                // Pair mobile gateway and central server if the server role is remotely installed (not related to remote DB).
                if ((_state.InstalledComponents != null) && _state.InstalledComponents.IsServerInstalled)
                {
                    PairingClientHelper.PairMobileGateway(_state, _log);
                }

                // base.Execute runs only after pairing completes without throwing.
                base.Execute();
            }
            catch (Exception exception)
            {
                // Resetting the flag on failure keeps the settings from reporting a remote gateway
                // when pairing or base.Execute threw.
                _state.ServerSettings.IsGatewayConfiguredRemotely = false;
                _log.ErrorFormat("PairMobileGatewayAndCentralServerCommand: Exception caught during execute method. Exception message:{0}, Stack trace: {1}",
                     exception.Message, exception.StackTrace);
                ExecutionSuccess = false;
                LastException = exception;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("PairMobileGatewayAndCentralServerCommand: Execute method called successfully.");
        }
    }
}
