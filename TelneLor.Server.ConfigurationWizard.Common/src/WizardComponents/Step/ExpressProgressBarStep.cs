/*
 * Runs the express configuration as a list of commands while a progress bar tracks it. The view
 * calls Setup with its ProgressBar. The step first warns about components running on this machine
 * and goes back if the user cancels. Otherwise it builds the command list from the installed
 * components and hands it to a FlowExecutor with ReloadState as a callback. It then wires
 * progress, exception and completion reporting and starts the executor asynchronously. On
 * completion the wizard moves forward, or back if the executor was cancelled. Pause, Resume,
 * Cancel and Exit forward to the executor once it exists.
 */
using TelneLor.Server.ConfigurationWizard.Common.Commands;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    public class ExpressProgressBarStep : ConfigurationWizardUIStep
    {
        private IExpressProgressBarView _view;
        private IList<BaseCommand> _commandsList;
        /// <summary>
        /// Assigned in Setup only after the running-components check passes; ProgressChanged writes
        /// to it.
        /// </summary>
        private ProgressBar _control;

        private FlowExecutor _executor;

        public ExpressProgressBarStep(IExpressProgressBarView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            this._view = view;
            this.SetupView();
        }

        protected override Common.WizardComponents.UI.IBaseView View
        {
            get { return this._view; }
        }

        private void SetupView()
        {
            this._view.Setup = control =>
                {
                    var runningComponents = GetLocallyRunningComponents();

                    // The warning dialog appears only when at least one local component is
                    // running. Cancelling it goes back and returns before _control or _executor
                    // are set, so no command runs.
                    if (runningComponents.Count > 0 && _view.ShowContinueAndRestartServiceMessage(runningComponents) == DialogResult.Cancel)
                    {
                        this.ConfigurationWizard.GoBack();
                        return;
                    }

                    _control = control;

                    this._commandsList = GetCommandsList();
                    _executor = new FlowExecutor(_commandsList, Logger, ReloadState);

                    // Maximum equals the executor's action count, so reported values map straight
                    // onto the bar; with 12 actions, a report of 6 shows half full.
                    control.Minimum = 0;
                    control.Maximum = _executor.ActionsCount;

                    // The callbacks are assigned before ExecuteAsync, so they are in place from
                    // the start of execution.
                    _executor.ReportProgress = ProgressChanged;
                    _executor.ReportException = _view.ReportException;
                    _executor.OnWorkComplete = this.OnWorkCompleted;

                    _executor.ExecuteAsync();
                };
        }

        /// <summary>
        /// Names components running on this machine. The central server is added whenever it runs.
        /// The proxy and the gateway are added only when their settings exist, they run, and they
        /// are not configured remotely. Example: server running and gateway running but configured
        /// remotely gives a list holding only the central server name.
        /// </summary>
        private IList<String> GetLocallyRunningComponents()
        {
            var runningComponents = new List<String>();

            if (this.ConfigurationWizardState.ServerSettings.IsRunning)
                runningComponents.Add(CommonConstants.CentralServerTypeName);

            if( this.ConfigurationWizardState.ServerSettings.OtiProxySettings != null && 
                this.ConfigurationWizardState.ServerSettings.OtiProxySettings.IsRunning &&
                !this.ConfigurationWizardState.ServerSettings.IsOtiProxyConfiguredRemotely)
                runningComponents.Add(CommonConstants.OtiProxyTypeName);

            if( this.ConfigurationWizardState.ServerSettings.GatewaySettings != null && 
                this.ConfigurationWizardState.ServerSettings.GatewaySettings.IsRunning &&
                !ConfigurationWizardState.ServerSettings.IsGatewayConfiguredRemotely)
                runningComponents.Add(CommonConstants.MobileGateWayTypeName);

            return runningComponents;
        }

        public override void Cancel()
        {
            // _executor is set only inside Setup, so Cancel, Resume and Pause skip it until the view
            // has called Setup.
            if (_executor != null)
                _executor.Cancel();
            base.Cancel();
        }

        public override void Resume()
        {
            if (_executor != null)
                _executor.Resume();
            base.Resume();
        }

        public override void Pause()
        {
            if (_executor != null)
                _executor.Pause();
            base.Pause();
        }

        /// <summary>
        /// Reports may arrive off the UI thread. Then the update is posted with BeginInvoke, which
        /// does not wait for the UI thread, and the method returns.
        /// </summary>
        private void ProgressChanged(int value)
        {
            if (_control.InvokeRequired)
            {
                _control.BeginInvoke((Action)(() => _control.Value = value));
                return;
            }

            _control.Value = value;
        }

        /// <summary>
        /// Given to the executor built in Setup. It synchronously starts the service, opens a
        /// database connection with the flag false and reloads the settings into the shared state.
        /// </summary>
        private void ReloadState()
        {
            IList<BaseCommand> commands = new List<BaseCommand>();
            commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Start, ConfigurationWizard.State, Logger));
            commands.Add(new CreateDatabaseConnectionCommand(false, ConfigurationWizard.State, Logger));
            commands.Add(new LoadSettingsCommand(ConfigurationWizard.State, Logger));

            var executor = new FlowExecutor(commands, Logger);
            executor.Execute();
        }

        /// <summary>
        /// Server commands are added only when the server is installed. The service is stopped
        /// first only if it is running at build time. Console licensing is set to centralized when
        /// DRS or MRC is installed. Example: only MRC installed gives a list holding just
        /// SetConsolesLicensingCommand.
        /// </summary>
        private IList<BaseCommand> GetCommandsList()
        {
            IList<BaseCommand> commands = new List<BaseCommand>();

            if (ConfigurationWizard.State.InstalledComponents.IsServerInstalled)
            {
                if (Configuration.Tools.Services.TelneLorServiceHelper.IsServiceRunning(Logger))
                {
                    Logger.Debug("ProgressBarStep: adding ManageServiceCommand.");
                    commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Stop, ConfigurationWizard.State, Logger));
                }

                Logger.Debug("ProgressBarStep: adding CreateTransactionConnectionCommand.");
                commands.Add(new CreateDatabaseConnectionCommand(true, ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding LoadSettingsCommand.");
                commands.Add(new LoadSettingsCommand(ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding ReadRoleConfigurationCommand.");
                commands.Add(new ReadRoleConfigurationCommand(ConfigurationWizard.State, Logger));

                // All three component names are passed with true to ManageComponentsCommand.
                IDictionary<String, Boolean> list = new Dictionary<String, Boolean>();
                list.Add(CommonConstants.CentralServerTypeName, true);
                list.Add(CommonConstants.OtiProxyTypeName, true);
                list.Add(CommonConstants.MobileGateWayTypeName, true);

                Logger.Debug("ProgressBarStep: adding ManageComponentsCommand.");
                commands.Add(new ManageComponentsCommand(list, ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding ExpressConfigurationConnectComponentsCommand.");
                commands.Add(new ExpressConfigurationConnectComponentsCommand(ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding SetupPortForwardingCommand.");
                commands.Add(new SetupPortForwardingCommand(SetupPortForwardingCommand.PortForwardinAction.ClearForwarding,
                    ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding SetupCertificateCommand.");
                commands.Add(new SetupCertificateCommand(ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding CreateAdminUserCommand.");
                commands.Add(new CreateAdminUserCommand(ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding CreateDefaultConsoleUserCommand.");
                commands.Add(new CreateDefaultConsoleUserCommand(ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding Openfirewall commands.");
                commands.Add(new SetupWindowsFirewallRulesCommand(ConfigurationWizard.State, Logger));

                Logger.Debug("ProgressBarStep: adding savesettings commands.");
                commands.Add(new SaveSettingsCommand(ConfigurationWizard.State, Logger));
            }

            if( ConfigurationWizard.State.InstalledComponents.IsDrsInstalled || 
                ConfigurationWizard.State.InstalledComponents.IsMrcInstalled)
            {
                commands.Add(new SetConsolesLicensingCommand(ConfigurationWizard.State, Logger, TelneLor.Server.Configuration.Tools.Registry.LicenseMode.Centralized));
            }

            return commands;
        }

        /// <summary>
        /// Called by the executor when work finishes; a cancelled run returns the wizard to the
        /// previous step instead of advancing.
        /// </summary>
        private void OnWorkCompleted()
        {
            if (_executor.IsCancelled)
                ConfigurationWizard.GoBack();
            else
                ConfigurationWizard.GoNext();
        }

        /// <summary>
        /// Disposes the executor when leaving the step, then does the base exit.
        /// </summary>
        public override void Exit()
        {
            if (_executor != null)
            {
                _executor.Dispose();
            }
            base.Exit();
        }
    }
}
