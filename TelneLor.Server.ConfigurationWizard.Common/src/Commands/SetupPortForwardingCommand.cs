/*
 * Runs one port forwarding action, chosen at construction, through the PortForwarding service,
 * passing the shared wizard state and the logger. Errors from the action or from base.Execute are
 * stored in LastException, and they leave ExecutionSuccess false.
 */
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    internal sealed class SetupPortForwardingCommand : BaseCommand
    {
        /// <summary>
        /// The action this command performs. Only ClearForwarding and RestoreForwarding have a case
        /// in Execute.
        /// </summary>
        internal enum PortForwardinAction 
        {
            ClearForwarding,
            SetForwarding,
            RestoreForwarding
        }

        private PortForwardinAction _action;

        public SetupPortForwardingCommand(PortForwardinAction action, ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
            _action = action;
        }

        public override void Execute()
        {
            _log.Info("SetupPortForwardingCommand: Execute method called.");
            ExecutionSuccess = false;

            try
            {
                // SetForwarding matches no case. For it, only base.Execute runs and the command
                // reports success.
                switch (_action)
                {
                    case PortForwardinAction.ClearForwarding:                      
                        PortForwarding.ClearForwarding(_state, _log);   
                        break;
                    case PortForwardinAction.RestoreForwarding:
                        PortForwarding.RestoreForwarding(_state, _log);  
                        break;                
                }
                // base.Execute runs after the action and inside the same try block, so its failure
                // also marks the command as failed.
                base.Execute();
            }
            catch (System.Exception ex)
            {
                _log.ErrorFormat("SetupPortForwardingCommand: Exception caught during method execute. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("SetupPortForwardingCommand: Execute method executed sucessfully.");
        }
    }
}
