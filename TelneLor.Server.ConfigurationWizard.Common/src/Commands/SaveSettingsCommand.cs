using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using System;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
	/// <summary>
	/// Writes ServerSettings to the database through the wizard's shared connection and
	/// transaction. Rollback is not overridden here.
	/// </summary>
	internal sealed class SaveSettingsCommand : BaseCommand
	{
		/// <summary>
		/// Initialize a new instance of SaveSettingsCommand.
		/// </summary>
		/// <param name="state">Wizard state</param>
		/// <param name="logger">The logger used for writing of Error messages.</param>
		public SaveSettingsCommand(ConfigurationWizardState state, ISWLogger logger) :
			base(state, logger) 
		{
		}

		/// <summary>
		/// Writes settings to database.
		/// </summary>
		public override void Execute()
		{
			_log.Info("SaveSettingsCommand: Execute method called.");

			ExecutionSuccess = false;

			try
			{
				_state.ServerSettings.Flushdata(_state.DbConnection, _state.Transaction);
				
				base.Execute();
			}
			catch (Exception exception)
			{
				_log.ErrorFormat("SaveSettingsCommand: Exception caught during method execute. Exception message: {0}, Stack trace: {1}.",
						exception.Message, exception.StackTrace);
				
				ExecutionSuccess = false;
				LastException = exception;

				return;
			}

			// Success is reported only when both Flushdata and base.Execute returned without
			// throwing.
			ExecutionSuccess = true;
			_log.Info("SaveSettingsCommand: Execute method executed sucessfully.");
		}
	}
}
