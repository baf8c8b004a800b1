using TelneLor.Server.Interfaces;
using TelneLor.Server.Configuration.Tools.UserManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Represents the command that is responsible to create admin user.
    /// </summary>
    internal sealed class CreateAdminUserCommand : BaseCommand
    {
        /// <summary>
        /// Initializes a new instance of the CreateAdminUserCommand class.
        /// </summary>
        /// <param name="state">The state object that is supposed to be used while executing the command.</param>
        /// <param name="logger">Instance of ISWLogger that should be used to log the activities.</param>
        internal CreateAdminUserCommand(ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
        }

        /// <summary>
        /// Executes the current command by creating admin user.
        /// </summary>
        public override void Execute()
        {
            _log.Info("CreateAdminUserCommand: Execute method called.");

            // ExecutionSuccess is cleared first, so any exception, including one from
            // base.Execute, leaves the command reported as failed.
            ExecutionSuccess = false;
            try
            {
                // Admin creation applies only when the server component is installed. A null
                // InstalledComponents skips creation, but base.Execute still runs and the command
                // still reports success.
                if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    // Create the admin user if it is not exists.
                    if (!AdminUser.IsAdminUserExists(_state.DbConnection, _state.Transaction))
                    {
                        // The existence check guards this call, so rerunning the wizard with an
                        // admin present creates nothing and leaves AdminAccount unchanged.
                        AdminUser.CreateAdminUser(_state.DbConnection, _state.HostName, _state.ServerSettings.CslaPort.ToString(), _log, _state.Transaction);

                        // After we create the admin, set it to the server settings so we can
                        // retrieve the user credentials to pass it to the CSLA grid control element. 
                        _state.ServerSettings.AdminAccount = new System.Net.NetworkCredential("admin", "admin");
                    }
                }
                // Invoke the base class's Execute() method.
                base.Execute();
            }
            catch (System.Exception exception)
            {
                _log.ErrorFormat("CreateAdminUserCommand: Exception caught during execute method. Exception message:{0}, Stack trace: {1}",
                    exception.Message, exception.StackTrace);
                ExecutionSuccess = false;
                // The exception is stored rather than rethrown, so callers must check
                // ExecutionSuccess and LastException.
                LastException = exception;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("CreateAdminUserCommand: Execute method called successfully.");
        }
    }
}
