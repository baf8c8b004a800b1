/*
 * Unpairs one paired server component, MobileGateway or OtiProxy, through PairingClientHelper,
 * passing the shared wizard state. Failures are logged and stored in LastException, and they leave
 * ExecutionSuccess false.
 */
using System;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    internal sealed class UnpairComponentsCommand : BaseCommand
    {
        /// <summary>
        /// The component chosen at construction. Its value picks the unpairing call and also
        /// appears in the log entry.
        /// </summary>
        private ServerComponent _pairedComponent;
        internal UnpairComponentsCommand(ServerComponent pairedComponent, ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
            _pairedComponent = pairedComponent;
        }

        public override void Execute()
        {
            _log.InfoFormat("UnpairComponentsCommand: Execute method called for [{0}] component.",_pairedComponent);
            ExecutionSuccess = false;

            try
            {
                // Any ServerComponent other than MobileGateway or OtiProxy matches no case. For
                // such a value nothing is unpaired, yet base.Execute runs and the command reports
                // success.
                switch (_pairedComponent)
                {
                    case ServerComponent.MobileGateway:
                        PairingClientHelper.UnpairMobileGateway(_state, _log);                        
                        break;
                    case ServerComponent.OtiProxy:
                        PairingClientHelper.UnpairOtiProxy(_state, _log);
                        break;
                }
                base.Execute();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("UnpairComponentsCommand: Exception caught during execute method. Exception message:{0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("UnpairComponentsCommand: Execute method called successfully.");
        }
    }
}
