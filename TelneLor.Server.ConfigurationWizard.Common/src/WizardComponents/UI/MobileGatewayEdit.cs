/*
 * Tests a mobile gateway at Host and ServicesPort by calling a shared connectivity helper, passing
 * a fixed service name and the Logger. The no-argument overload and the password overload call two
 * different helper methods, and only the second one receives the pairing password. The URL
 * overload reuses the no-argument test and adjusts its result. Every property except
 * EditConnectionType is plain storage, so callers must fill Host, ServicesPort and Logger before
 * any test runs.
 */
#region Using Directives

using System;

using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI
{
	public class MobileGatewayEdit : IEditConnection
	{
		#region Fields (1)

		/// <summary>
		/// Service name passed to both helper calls.
		/// </summary>
		private const string ServiceName = "BasicHttpBinding_MobileGateway_IPairingService";

		#endregion Fields

		#region Properties (14)

		public ISWLogger Logger { get; set; }

		public string FormName { get; set; }

		public string LabelText { get; set; }

		public bool InternetSessionPanelShow { get; set; }

		public bool TestBtnPanelShow { get; set; }

		public string Host { get; set; }

		public int ServicesPort { get; set; }

		public int CommunicationPort { get; set; }

		public string WebConnectionBaseUrl { get; set; }
		
		public string HelpFilePath { get; set; }

		public string HelpTopicIndex { get; set; }

		public string OverridenInternetSessionUrl { get; set; }

		public ServerComponent EditConnectionType { get { return ServerComponent.MobileGateway; } }

		public Action Save { get; set; }

		#endregion Properties

		#region Methods (3)

		// Public Methods (3) 

		public ConnectionResult TestConnection()
		{
			return TelneLorServiceConnectivityHelper.TestMobileGatewayConnectivity(Host, ServicesPort, ServiceName, Logger);
		}

		public ConnectionResult TestConnection(Uri internetSessionUrl)
		{
			ConnectionResult result = TestConnection();
			// A Fail result is returned as it is, and any other result comes back with UrlInvalid
			// combined in by bitwise OR.
			if (result != ConnectionResult.Fail)
			{
				result |= ConnectionResult.UrlInvalid;
			}

			return result;
		}

		public ConnectionResult TestConnection(string pairingPassword)
		{
			return TelneLorServiceConnectivityHelper.TestMobileGatewayConnection(Host, ServicesPort, ServiceName, pairingPassword, Logger);
		}

		#endregion Methods
	}
}
