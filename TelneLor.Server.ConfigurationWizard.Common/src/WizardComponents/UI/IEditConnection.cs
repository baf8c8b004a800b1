/*
 * Describes a model for a connection-editing form: its title, label and panel toggles, host and
 * ports, help location, and a Save callback. It also has three TestConnection overloads, taking
 * nothing, a pairing password or an internet session URL, and each returns a ConnectionResult.
 * EditConnectionType has only a getter, so each implementation fixes which server component it
 * edits.
 */
#region Using Directives

using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;

using System;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI
{
	public interface IEditConnection
	{
		#region Properties (14)

		ISWLogger Logger { get; set; }

		ServerComponent EditConnectionType { get; }

        string FormName { get; set; }
		
        string LabelText { get; set; }
		
        bool InternetSessionPanelShow { get; set; }
		
        bool TestBtnPanelShow { get; set; }
		
        string Host { get; set; }
		
        int ServicesPort { get; set; }
		
        int CommunicationPort { get; set; }
        
        string WebConnectionBaseUrl { get; set; }
		
        string HelpFilePath { get; set; }

		string OverridenInternetSessionUrl { get; set; }

		string HelpTopicIndex { get; set; }
		
        /// <summary>
        /// The save logic comes in from outside as a delegate and is not implemented by the editor
        /// itself.
        /// </summary>
        Action Save { get; set; }

		#endregion Properties

		#region Methods (3)

		// Public Methods (3)

        ConnectionResult TestConnection(string pairingPassowrd);

        ConnectionResult TestConnection();

        ConnectionResult TestConnection(Uri internetSessionUrl);

		#endregion Methods
	}
}
