/*
 * View for the advanced finish step. It gets the central server settings and two sets of network
 * credentials through delegates set on it.
 */
#region Using Directives

using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

using System;
using System.Net;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	public interface IAdvancedFinishView : IBaseView
	{
		#region Properties (3)

		Func<CentralServerSettings> GetServerSettingCollection { get; set; }

		Func<NetworkCredential> GetConsoleUserCredentials { get; set; } 

		Func<NetworkCredential> GetAdminConsoleCredentials { get; set; } 

		#endregion Properties
	}
}
