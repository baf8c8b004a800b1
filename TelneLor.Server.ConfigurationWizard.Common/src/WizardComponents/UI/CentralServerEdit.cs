/*
 * Holds connection-edit settings for the central server. Every property is a plain get/set except
 * EditConnectionType, which always reports the central server. All three TestConnection overloads
 * return Success without contacting anything, so IEditConnection callers always see this
 * connection as passing, whatever host, port, URL or password they set.
 */
using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;
using System;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI
{
    public class CentralServerEdit : IEditConnection
    {
        public ISWLogger Logger
        {
            get;
            set;
        }

        public string FormName
        {
            get;
            set;
        }

        public string LabelText
        {
            get;
            set;
        }

        public Boolean InternetSessionPanelShow
        {
            get;
            set;
        }

        public Boolean TestBtnPanelShow
        {
            get;
            set;
        }

        public String Host
        {
            get;
            set;
        }

        public Int32 ServicesPort
        {
            get;
            set;
        }

        public Int32 CommunicationPort
        {
            get;
            set;
        }

        public String WebConnectionBaseUrl
        {
            get; set;
        }

        public string HelpFilePath
        {
            get;
            set;
        }

        public string HelpTopicIndex
        {
            get;
            set;
        }

        public String OverridenInternetSessionUrl
        {
            get;
            set;
        }

        public ServerComponent EditConnectionType
        {
            get
            {
                return ServerComponent.CentralServer;
            }
        }

        public Action Save
        {
            get;
            set;
        }

        /// <summary>
        /// No argument or property is checked here; even a null Uri or password yields Success.
        /// </summary>
        public ConnectionResult TestConnection()
        {
            return ConnectionResult.Success;
        }

        public ConnectionResult TestConnection(Uri internetSessionUrl)
        {
            return ConnectionResult.Success;
        }

        public ConnectionResult TestConnection(string pairingPassword)
        {
            return ConnectionResult.Success;
        }
    }
}
