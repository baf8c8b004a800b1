/*
 * Loads the role configuration status from the database into the wizard's shared server settings,
 * using the state's connection and transaction, and clears it again on rollback. Both Execute and
 * Rollback act only when the installed components are known and report the server as installed.
 * Failures are reported through ExecutionSuccess and LastException instead of being thrown.
 */
using TelneLor.Server.Configuration.Tools.Configuration;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using System;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
	/// <summary>
	/// This command populates RoleConfigurationData from the database.
	/// </summary>
	internal sealed class ReadRoleConfigurationCommand : BaseCommand
	{
		/// <summary>
		/// Initialize a new instance of ReadRoleConfigurationCommand.
		/// </summary>
		/// <param name="state">Wizard state</param>
		/// <param name="logger">The logger used for writing of Error messages.</param>
		internal ReadRoleConfigurationCommand(ConfigurationWizardState state, ISWLogger logger) :
			base(state, logger)
		{
		}

		/// <summary>
		/// Populates RoleConfigurationData from database.
		/// </summary>
		public override void Execute()
		{
			_log.Info("ReadRoleConfigurationCommand: Execute method called.");

			// Set to false first, so any exception leaves the command marked as failed.
			ExecutionSuccess = false;

			try
			{
				if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
				{
					_state.ServerSettings.RoleConfigurationData =
						RoleConfiguration.GetRoleStatus(_state.DbConnection, _state.Transaction);

					base.Execute();
				}
			}
			catch (Exception exception)
			{
				_log.ErrorFormat("ReadRoleConfigurationCommand: Exception caught during execute method. Exception message: {0}, Stack trace: {1}",
					exception.Message, exception.StackTrace);

				ExecutionSuccess = false;
				LastException = exception;

				return;
			}

			// Also reached when the server is not installed: nothing is read and base.Execute is
			// skipped, yet the command counts as successful.
			ExecutionSuccess = true;
			_log.Info("ReadRoleConfigurationCommand: Execute method called successfully.");
		}

		public override void Rollback()
		{
			_log.Info("ReadRoleConfigurationCommand: Rollback method called.");
			try
			{
				if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
				{
					// Clearing the data lets later steps see that no role configuration was
					// loaded.
					_state.ServerSettings.RoleConfigurationData = null;

					base.Rollback();
				}
			}
			catch (Exception exception)
			{
				// Exceptions are logged and swallowed, so the success message below is still
				// written.
				_log.ErrorFormat("ReadRoleConfigurationCommand: Exception caught during rollback method. Exception message: {0}, Stack trace: {1}",
					exception.Message, exception.StackTrace);
			}

			_log.Info("ReadRoleConfigurationCommand: Rollback method called successfully.");
		}
	}
}
