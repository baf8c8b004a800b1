/*
 * Gives the two step-navigation directions; Back is zero and therefore the default.
 */
#region Using Directives
#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents
{
	#region Enums (1)

	public enum TransitionAction { Back, Next };

	#endregion Enums
}
