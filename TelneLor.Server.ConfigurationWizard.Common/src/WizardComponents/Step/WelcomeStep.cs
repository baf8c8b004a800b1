/*
 * Wizard UI step for the welcome view, which reads and changes the wizard mode; at construction it
 * gives the view a setter and a getter that both go straight to ConfigurationWizardMode in the
 * shared state, so the step keeps no copy.
 */
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    public class WelcomeStep : ConfigurationWizardUIStep
    {
        private IWelcomeView _view;

        public WelcomeStep(IWelcomeView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            _view = view;

            SetupView();
        }

        private void SetupView()
        {
            _view.OnConfigurationWizardModeChange = mode => ConfigurationWizardState.ConfigurationWizardMode = mode;
            _view.GetConfigurationWizardMode = () => { return ConfigurationWizardState.ConfigurationWizardMode; };
        }

        protected override Common.WizardComponents.UI.IBaseView View
        {
            get { return this._view; }
        }
    }
}
