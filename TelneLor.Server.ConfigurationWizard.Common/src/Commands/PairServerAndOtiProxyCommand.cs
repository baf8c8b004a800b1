using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using System;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
	/// <summary>
	/// Custom command that re-paires server with OTI proxy.
	/// </summary>
	internal class PairServerAndOtiProxyCommand : BaseCommand
	{
		/// <summary>
		/// Initialize a new instance of PairServerAndOtiProxyCommand.
		/// </summary>
		/// <param name="state">Wizard state</param>
		/// <param name="logger">The logger used for writing of Error messages.</param>
		internal PairServerAndOtiProxyCommand(ConfigurationWizardState state, ISWLogger logger) :
			base(state, logger)
		{
		}

		/// <summary>
		/// Pairs server with OTI proxy.
		/// </summary>
		public override void Execute()
		{
			_log.Info("PairServerAndOtiProxyCommand: Execute method called.");

			ExecutionSuccess = false;

			try
			{
				// The flag is set before pairing and stays set even when the server is not
				// installed and pairing is skipped. The catch below clears it on any failure,
				// including one from base.Execute.
				_state.ServerSettings.IsOtiProxyConfiguredRemotely = true;

				if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
				{
					PairingClientHelper.PairOtiProxy(_state, _log);
				}

				base.Execute();
			}
			catch(Exception exception)
			{
				_state.ServerSettings.IsOtiProxyConfiguredRemotely = false;

				_log.ErrorFormat("PairServerAndOtiProxyCommand: Exception caught during execute method. Exception message:{0}, Stack trace: {1}",
					exception.Message, exception.StackTrace);

				ExecutionSuccess = false;
				LastException = exception;

				return;
			}

			// This is also reached when pairing was skipped.
			ExecutionSuccess = true;
			_log.Info("PairServerAndOtiProxyCommand: Execute method called successfully.");
		}

	}
}
