/*
 * A wizard step that ties an advanced-finish view to the shared wizard state, giving the view
 * callbacks that return the console user and admin credentials and the whole central server
 * settings object.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
    using TelneLor.Server.Interfaces;

    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

    public class AdvancedFinishStep : ConfigurationWizardUIStep
    {
        private IAdvancedFinishView _view;

        public AdvancedFinishStep(IAdvancedFinishView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            _view = view;
            this.SetupView();
        }

        private void SetupView()
        {
            // The lambdas read State when they are called, so the view gets whatever
            // ServerSettings holds at that moment, including values from a later Reload or a
            // replaced settings object.
            this._view.GetConsoleUserCredentials = () => ConfigurationWizard.State.ServerSettings.UserAccount;
            this._view.GetAdminConsoleCredentials = () => ConfigurationWizard.State.ServerSettings.AdminAccount;
            this._view.GetServerSettingCollection = () => ConfigurationWizard.State.ServerSettings;
        }

        protected override IBaseView View
        {
            get { return this._view; }
        }
    }
}
