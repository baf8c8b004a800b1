/*
 * Lets the user check and change the internet session URL used by the proxy. On Enter the step
 * subscribes to the view's events and fills the view from the shared server settings. It then runs
 * a certificate check that may restart the service, and only then does the base enter; Exit
 * unsubscribes. A URL that passes the echo-service test is saved. Saving writes the URL into the
 * shared state and persists it through a background FlowExecutor. That executor is given a
 * callback that restarts the service and reloads the settings into the view.
 */
using TelneLor.Server.ConfigurationWizard.Common.Commands;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelneLor.Server.Common.WinControls;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    public class InternetProxyVerificationStep : ConfigurationWizardUIStep
    {
        readonly IInternetProxyVerificationView _view;

        public InternetProxyVerificationStep(IInternetProxyVerificationView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            this._view = view;
        }

        protected override Common.WizardComponents.UI.IBaseView View
        {
            get { return this._view; }
        }

        /// <summary>
        /// Called on every Enter and undone by UnInitializeView on Exit, so the event handlers are
        /// not added twice. SaveUrl and GetSavedInternetSessionUrl are plain assignments, so
        /// repeats overwrite them.
        /// </summary>
        private void InitializeView()
        {
            _view.StateUpdated += InternetSessionUrl_StateUpdated;
            _view.TestConnection += InternetSessionUrl_TestConnection;
            _view.SaveUrl = SaveSettings;

            _view.GetSavedInternetSessionUrl = () =>
                {
                    return ConfigurationWizardState.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.ToString();
                };
        }

        private void UnInitializeView()
        {
            _view.StateUpdated -= InternetSessionUrl_StateUpdated;
            _view.TestConnection -= InternetSessionUrl_TestConnection;
        }

        private void InitializeControls()
        {
            //restore the url from the database. In case the user aborted the changes.
            _view.InternetSessionUrl = ConfigurationWizardState.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.ToString();
            // The overriding URL is restored alongside the base URL, both taken from the shared
            // state.
            _view.OverridenInternetSessionUrl = this.ConfigurationWizard.State.ServerSettings.OtiProxySettings.OverridenInternetProxyUrl;
        }

        public override void Enter()
        {
            InitializeView();
            InitializeControls();

            // From the view, a reload refreshes settings without restarting the service.
            _view.ReloadState = () => ReloadState(false, true);

            // The certificate check, and any restart it triggers, finishes before the base step is
            // entered.
            NotifyUserAboutUnknownCertificateChange();

            base.Enter();
        }

        public override void Exit()
        {
            UnInitializeView();

            base.Exit();
        }

        /// <summary>
        /// Re-raises the base step's OnStepEntered delegate, when one is assigned, each time the
        /// view reports a state change.
        /// </summary>
        private void InternetSessionUrl_StateUpdated()
        {
            if (OnStepEntered != null)
                OnStepEntered();
        }

        /// <summary>
        /// Tests against the proxy host and port held in the shared state; only a passing URL is
        /// saved, and the result tells the view whether that happened.
        /// </summary>
        private Boolean InternetSessionUrl_TestConnection(String internetSessionUrl)
        {
            String otiProxyHost = this.ConfigurationWizard.State.ServerSettings.OtiProxyCslaHost;
            Int32 otiProxyPort = this.ConfigurationWizard.State.ServerSettings.OtiProxyCslaPort;

            if (TelneLorServiceConnectivityHelper.TestEchoServiceConnection(otiProxyHost, otiProxyPort, internetSessionUrl, Logger) == true)
            {
                SaveSettings(internetSessionUrl);

                return true;
            }

            return false;
        }

        /// <summary>
        /// new Uri throws UriFormatException for a string that is not an absolute URI, before
        /// anything is persisted. The executor gets ReloadState with restart and reload as a
        /// callback, plus callbacks that show and hide the view's progress bar.
        /// </summary>
        private void SaveSettings(String internetSessionUrl)
        {
            this.ConfigurationWizard.State.ServerSettings.OtiProxySettings.WebConnectionBaseUrl = new Uri(internetSessionUrl);

            IList<BaseCommand> commandsList = new List<BaseCommand>();
            commandsList.Add(new CreateDatabaseConnectionCommand(true, this.ConfigurationWizard.State, Logger));
            commandsList.Add(new SaveSettingsCommand(this.ConfigurationWizard.State, Logger));

            var executor = new FlowExecutor(commandsList, Logger, ()=>ReloadState(true, true), ()=>_view.ShowProgressBar( false ), _view.HideProgressBar);

            _view.ActionsCount = executor.ActionsCount;
            executor.ExecuteAsync();

            // Runs right after starting the asynchronous save and reads the in-memory state, which
            // already holds the new URL.
            _view.InternetSessionUrl = this.ConfigurationWizard.State.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.ToString();
            _view.OverridenInternetSessionUrl = this.ConfigurationWizard.State.ServerSettings.OtiProxySettings.OverridenInternetProxyUrl;
        }

        /// <summary>
        /// Commands run only inside the reloadSettings branch, so a restart is carried out together
        /// with a reload. The database connection opens with the flag false before the settings
        /// load.
        /// </summary>
        private void ReloadState(Boolean restartService, Boolean reloadSettings)
        {
            IList<BaseCommand> commands = new List<BaseCommand>();
            if( restartService )
                commands.Add(new ManageServiceCommand(ManageServiceCommand.ManageServiceAction.Restart, ConfigurationWizard.State, Logger));
            if (reloadSettings)
            {
                commands.Add(new CreateDatabaseConnectionCommand(false, ConfigurationWizard.State, Logger));
                commands.Add(new LoadSettingsCommand(ConfigurationWizard.State, Logger));

                // Pushes the reloaded URLs to the view through InvokeControlAction so the update
                // happens on the control's thread; a view that is not a Control is not refreshed.
                var settingsLoadedAction = new Action(() =>
                {
                    var control = _view as Control;
                    if (control != null)
                    {
                        control.InvokeControlAction(() =>
                        {
                            _view.OverridenInternetSessionUrl = this.ConfigurationWizard.State.ServerSettings.OtiProxySettings.OverridenInternetProxyUrl;
                            _view.InternetSessionUrl = this.ConfigurationWizard.State.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.ToString();
                        });
                    }
                });

                var executor = new FlowExecutor(commands, Logger, settingsLoadedAction);

                executor.Execute();
            }
        }

        /// <summary>
        /// Runs synchronously: open the database connection, let the command notify the user
        /// through the view's callback, then save settings. Restart and reload happen only when the
        /// command reports NeedRestart.
        /// </summary>
        private void NotifyUserAboutUnknownCertificateChange()
        {
            var commands = new List<BaseCommand>();

            var changeCertificateCommand = new NotifyUnknownCertificateIsUsedCommand(_view.NotifyAboutUnknownCerificate,
                null, ConfigurationWizard.State, Logger);

            commands.Add(new CreateDatabaseConnectionCommand(true, ConfigurationWizard.State, Logger));
            commands.Add(changeCertificateCommand);
            commands.Add(new SaveSettingsCommand(ConfigurationWizard.State, Logger));

            var executor = new FlowExecutor(commands, Logger);
            executor.Execute();

            if( changeCertificateCommand.NeedRestart )
            {
                ReloadState(true, true);
            }
        }
    }
}
