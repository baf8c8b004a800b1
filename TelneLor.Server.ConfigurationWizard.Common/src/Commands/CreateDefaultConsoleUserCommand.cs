using System.Globalization;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Configuration.Tools.UserManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Represents the command that is responsible to create default console user.
    /// </summary>
    internal sealed class CreateDefaultConsoleUserCommand : BaseCommand
    {
        /// <summary>
        /// Initializes a new instance of the CreateDefaultConsoleUserCommand class.
        /// </summary>
        /// <param name="state">The state object that is supposed to be used while executing the command.</param>
        /// <param name="logger">Instance of ISWLogger that should be used to log the activities.</param>
        internal CreateDefaultConsoleUserCommand(ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
        }

        /// <summary>
        /// Executes the current command by creating default console user.
        /// </summary>
        public override void Execute()
        {
            _log.Info("CreateDefaultConsoleUserCommand: Execute method called.");

            // ExecutionSuccess is cleared first, so an exception from the user check, the creation
            // or base.Execute leaves the command reported as failed.
            ExecutionSuccess = false;
            try
            {
                // Unlike the admin step, this only requires InstalledComponents to be non-null.
                // IsServerInstalled is not checked, so the console user is created on any
                // installed configuration.
                if (_state.InstalledComponents != null)
                {
                    // Create the console user if it does not exist.
                    if (!ConsoleUser.IsConsoleUserExists(_state.DbConnection, _state.Transaction))
                    {
                        // The port is formatted with the invariant culture, so the text does not
                        // vary with the machine's regional settings.
                        ConsoleUser.Create(_state.DbConnection, _state.HostName, _state.ServerSettings.CslaPort.ToString(CultureInfo.InvariantCulture), _log, _state.Transaction);
                        
                        // After we create the console user, save it to the server settings so we can
                        // retrieve the user credentials to pass it to the CSLA grid control element. 
                        _state.ServerSettings.UserAccount = new System.Net.NetworkCredential("user", "user");
                    }
                }
                // Invoke the base class's Execute() method.
                base.Execute();
            }
            catch (System.Exception exception)
            {
                _log.ErrorFormat("CreateDefaultConsoleUserCommand: Exception caught during execute method. Exception message:{0}, Stack trace: {1}",
                    exception.Message, exception.StackTrace);
                ExecutionSuccess = false;
                // Returning here skips the final assignment, so ExecutionSuccess stays false and
                // LastException holds the cause.
                LastException = exception;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("CreateDefaultConsoleUserCommand: Execute method called successfully.");
        }
    }
}
