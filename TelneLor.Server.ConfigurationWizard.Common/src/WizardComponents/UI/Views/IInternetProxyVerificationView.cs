/*
 * View for verifying the internet proxy session URL. It raises TestConnection with a string and
 * gets back a bool, and it raises StateUpdated. Delegates read and save the URL, show or hide
 * progress, reload state, and ask how to handle an unknown certificate. String properties hold the
 * entered URL, its override, and three help texts or links.
 */
#region Using Directives

using System;
using System.Security.Cryptography.X509Certificates;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	public interface IInternetProxyVerificationView : IBaseView
	{
		#region Events (2)

		event Func<string, bool> TestConnection;

		event Action StateUpdated;

		#endregion Events

		#region Properties (12)

		string InternetSessionUrl { get; set; }

		string OverridenInternetSessionUrl { get; set; }

		string HelpSetInternetSessionUrlLink { get; set; }

		string WhyTestConnectionLink { get; set; }

		string HelpFirewallSettings { get; set; }

		Func<string> GetSavedInternetSessionUrl { get; set; }
		
		Action<string> SaveUrl { get; set; }

		Action<bool> ShowProgressBar { get; set; }

		Action HideProgressBar { get; set; }

		Action ReloadState { get; set; }

        Func<int, X509Certificate2, UnknownCertificateUsageState> NotifyAboutUnknownCerificate { get; set; }

		int ActionsCount { get; set; }
		#endregion Properties
	}
}
