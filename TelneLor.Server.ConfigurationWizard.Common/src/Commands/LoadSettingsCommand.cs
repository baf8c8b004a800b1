using TelneLor.Server.Interfaces;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Represents the command that is responsible to load the application and system settings.
    /// </summary>
    internal sealed class LoadSettingsCommand : BaseCommand
    {
        /// <summary>
        /// Initializes a new instance of the LoadSettingsCommand class.
        /// </summary>
        /// <param name="state">The state object that is supposed to be used while executing the command.</param>
        /// <param name="logger">Instance of ISWLogger that should be used to log the activities.</param>
        internal LoadSettingsCommand(ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
        }

        /// <summary>
        /// Executes the current command by loading application and system settings.
        /// </summary>
        public override void Execute()
        {
            _log.Info("LoadSettingsCommand: Execute method called.");

            // ExecutionSuccess is cleared first, so a failure in Reload or base.Execute leaves the
            // command reported as failed.
            ExecutionSuccess = false;
            try
            {
                // Reload all the settings from database
                _state.ServerSettings.Reload(_state.DbConnection);
                // Invoke the base class's Execute() method.
                base.Execute();
            }
            catch (System.Exception exception)
            {
                _log.ErrorFormat("LoadSettingsCommand: Exception caught during method execute. Exception message: {0}, Stack trace: {1}.",
                     exception.Message, exception.StackTrace);
                ExecutionSuccess = false;
                // The exception is stored rather than rethrown, so callers must check
                // ExecutionSuccess.
                LastException = exception;
                return;
            }

            ExecutionSuccess = true;
            _log.Info("LoadSettingsCommand: Execute method executed sucessfully.");
        }
    }
}
