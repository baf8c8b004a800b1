/*
 * Contract for the view that configures the central server, internet proxy and mobile gateway
 * components. Its events carry requests out of the view: fetch component state, update now, save
 * each component's settings, test proxy or gateway connections, and switch role states. Its
 * delegate properties hold callbacks for progress reporting, errors, IPv6 errors, progress-bar
 * display, unknown-certificate prompts, restart questions, reloads and refreshes. Plain properties
 * hold each component's enabled, reachable, remotely-configured and connected flags, along with
 * its host, ports, pairing passwords and URL values.
 */
#region Using Directives

using TelneLor.Server.Common.PortForwarding;
using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;

using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	public interface IComponentConfigurationView : IBaseView
	{
		#region Events (8)

		event Action GetComponentsState;

		event Action UpdateNow;

		event Action SaveCentralServerSettings;

		event Action<bool> SaveInternetProxySettings;

		event Action<bool> SaveMobileGatewaySettings;

		/// <summary>
		/// This event returns a value, so raising it with several handlers attached yields only the
		/// last handler's ConnectionResult.
		/// </summary>
		event Func<string, int, string, ConnectionResult> TestInternetProxyConnection;

		event Func<string, int, string, ConnectionResult> TestMobileGatewayConnection;

		/// <summary>
		/// Each entry pairs a string key with the RoleState requested for it.
		/// </summary>
		event Action<IDictionary<string, RoleState>> ExecuteSwitchRoleState;

		#endregion Events

		#region Properties (37)

        Action CancelCurrentAction { get; set; }
		
        Action ExecuteExitCommands { get; set; }

		Action RefreshView { get; set; }
		
        Action<int> ReportProgress { get; set; }

		Action<Exception> ReportException { get; set; } 
		
        Action DisplayIPv6Error { get; set; }

		Action<bool> ShowProgressBar { get; set; }

		Action HideProgressBar { get; set; }

		/// <summary>
		/// Returns the chosen UnknownCertificateUsageState for the given certificate and integer
		/// argument.
		/// </summary>
		Func<int, X509Certificate2, UnknownCertificateUsageState> NotifyAboutUnknownCerificate { get; set; }

		Action ReloadState { get; set; }

		Func<bool> AskToRestart { get; set; }

		bool IsCentralServerEnabled { get; set; }

		bool IsInternetProxyEnabled { get; set; }

		bool IsMobileGatewayEnabled { get; set; }

		bool IsCentralServerReachable { get; set; }

		bool IsInternetProxyReachable { get; set; }

		bool IsMobileGatewayReachable { get; set; }

		bool IsInternetProxyRemotelyConfigured { get; set; }

		bool IsMobileGatewayRemotelyConfigured { get; set; }

		bool IsLocalProxyConnectedToCentralServer { get; set; }

		bool IsLocalGatewayConnectedToCentralServer { get; set; }

		string CentalServerHost { get; set; }

		int CentalServerPort { get; set; }

        int CommunicationPort { get; set; }

        int MrcListeningPort { get; set; }

        MrcForwardingType MrcForwardingType { get; set; }

        string InternetProxyHost { get; set; }

		int InternetProxyPort { get; set; }

        string InternetProxyPairingPassword { get; set; }

        bool ProxySessionUrlVerified { get; set; }

        string MobileGatewayHost { get; set; }

		int MobileGatewayPort { get; set; }
		
        string MobileGatewayPairingPassword { get; set; }
        
        string WebConnectionBaseUrl { get; set; }
        
        int MobileGatewayCommunicationPort { get; set; }

		string OverridenInternetProxyUrl { get; set; }

		int ActionsCount { get; set; }

		#endregion Properties
	}
}
