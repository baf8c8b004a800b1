/*
 * Wizard UI step for the express finish view; at construction it hands the view a callback that
 * returns the server settings held in the wizard's shared state.
 */
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    public class ExpressFinishStep : ConfigurationWizardUIStep
    {
        private IExpressFinishView _view;

        public ExpressFinishStep(IExpressFinishView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            this._view = view;
            this.SetupView();
        }

        private void SetupView()
        {
            // The lambda reads State each time the view calls it, so the view gets the settings as
            // they are then, not as they were when the step was built.
            this._view.GetServerSettings = () => this.ConfigurationWizard.State.ServerSettings;
        }

        protected override Common.WizardComponents.UI.IBaseView View
        {
            get { return this._view; }
        }
    }
}
