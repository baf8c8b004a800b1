/*
 * Welcome view that reads the current wizard mode through one delegate and reports a mode change
 * through another.
 */
#region Using Directives

using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

using System;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	public interface IWelcomeView : IBaseView
	{
		#region Properties (2)

		Action<ConfigurationWizardMode> OnConfigurationWizardModeChange { get; set; }

		Func<ConfigurationWizardMode> GetConfigurationWizardMode { get; set; }

		#endregion Properties
	}
}
