using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    /// <summary>
    /// Step that only shows an informational view.
    /// </summary>
    public class InfoStep : ConfigurationWizardUIStep
    {
        private IInfoView _view;

        public InfoStep(IInfoView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            this._view = view;
        }

        protected override Common.WizardComponents.UI.IBaseView View
        {
            // The base class drives showing and hiding through this view.
            get { return this._view; }
        }
    }
}
