/*
 * Lets callers obtain a fully set-up ConfigurationWizard without knowing how its steps and state
 * are assembled.
 */
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents;

namespace TelneLor.Server.Configuration.ConfigurationWizard.WizardCreation
{
    using ConfigurationWizard = TelneLor.Server.ConfigurationWizard.Common.WizardComponents.ConfigurationWizard;

    public interface IConfigurationWizardInitializer
    {
        ConfigurationWizard Create();
    }
}
