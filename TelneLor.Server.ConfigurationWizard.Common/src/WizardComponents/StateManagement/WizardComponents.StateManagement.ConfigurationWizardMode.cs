/*
 * Names the two wizard modes; Express is zero and so the default value.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
	public enum ConfigurationWizardMode
	{
		Express, Advanced
	}
}
