/*
 * Wizard UI step that only keeps the express connection-details view given at construction and
 * exposes it through the View override; all navigation and lifecycle behaviour comes from the
 * ConfigurationWizardUIStep base.
 */
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    public class ExpressConnectionDetailsStep : ConfigurationWizardUIStep
    {
        private IExpressConnectionDetailsView _view;

        public ExpressConnectionDetailsStep(IExpressConnectionDetailsView view, ConfigurationWizard configurationWizard, ISWLogger logger)
            : base(configurationWizard, logger)
        {
            this._view = view;
        }

        protected override Common.WizardComponents.UI.IBaseView View
        {
            get
            {
                return this._view;
            }
        }
    }
}
