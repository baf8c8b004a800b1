/*
 * Contract through which wizard steps drive their hosting window: which step control is shown, the
 * navigation info panel, button enabling and shutting the application down.
 */
using Infragistics.Win.Misc;
using TelneLor.Server.Configuration.ConfigurationWizard.Steps;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Interfaces
{
    public interface IConfigurationWizardController
    {
        void LoadStep(BaseStep stepControl);

        UltraPanel GetNavigationInfoPanel();

        void CloseApplication();

        void SetButtonEnabled(ConfigurationWizardButton button, bool enabledValue);
    }
}
