/*
 * View for the express finish step. It gets the central server settings through the
 * GetServerSettings delegate set on it.
 */
#region Using Directives

using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

using System;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	public interface IExpressFinishView : IBaseView
	{
		#region Properties (1)

		Func<CentralServerSettings> GetServerSettings { get; set; }

		#endregion Properties
	}
}
