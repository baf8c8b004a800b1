using System.Windows.Forms;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Represents the command that is responsible to notify the user about the changes to the Web Connection base URL.
    /// </summary>
    internal sealed class NotifyBaseUrlChangedCommand : BaseCommand
    {
        /// <summary>
        /// Initializes a new instance of the NotifyBaseUrlChangedCommand class.
        /// </summary>
        /// <param name="state">The state object that is supposed to be used while executing the command.</param>
        /// <param name="logger">Instance of ISWLogger that should be used to log the activities.</param>
        public NotifyBaseUrlChangedCommand(ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
        }

        /// <summary>
        /// Executes the current command by notifying user about the change in Web Connection base URL.
        /// </summary>
        public override void Execute()
        {
            _log.Info("NotifyBaseUrlChangedCommand: Execute method called.");

            ExecutionSuccess = false;

            // All four conditions must hold: components known, server installed, proxy role
            // enabled and proxy not remote. Otherwise the changed flag is left set, and the notice
            // appears on a later run once they hold.
            try
            {
                // If the proxy is configured remotely, do not notify.
                if (_state.InstalledComponents != null && 
                    _state.InstalledComponents.IsServerInstalled &&
                    _state.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled &&
                    !_state.ServerSettings.IsOtiProxyConfiguredRemotely)
                {
                    // Ensure that user is notified whenever the base URL is changed.
                    if (_state.ServerSettings.OtiProxySettings.IsWebConnectionBaseUrlChanged)
                    {
                        // MessageBox.Show blocks the calling thread until the operator presses OK,
                        // so the wizard waits here.
                        MessageBox.Show(Resources.DWLIBCODE_YS0_06, Resources.DWLIBCODE_YS0_05, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // The flag is cleared only after the message is shown, so each change is
                        // announced once. If Show throws, the flag stays set and the command
                        // reports failure.
                        _state.ServerSettings.OtiProxySettings.IsWebConnectionBaseUrlChanged = false;
                    }
                }

                // Invoke the base class's Execute() method.
                base.Execute();
            }
            catch (System.Exception exception)
            {
                _log.ErrorFormat("NotifyBaseUrlChangedCommand: Exception caught during execute method. Exception message:{0}, Stack trace: {1}",
                     exception.Message, exception.StackTrace);
                ExecutionSuccess = false;
                // The exception is stored rather than rethrown, so callers must check
                // ExecutionSuccess.
                LastException = exception;
                return;
            }

            ExecutionSuccess = true;
            _log.Info("NotifyBaseUrlChangedCommand: Execute method called successfully.");
        }
    }
}
