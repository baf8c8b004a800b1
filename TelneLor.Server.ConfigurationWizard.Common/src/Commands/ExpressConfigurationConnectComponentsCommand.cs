using TelneLor.Server.Interfaces;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Represents the command that is responsible to connect all components for Express configuration mode.
    /// </summary>
    internal sealed class ExpressConfigurationConnectComponentsCommand : BaseCommand
    {
        private const int DefaultTcpServerPort = 6132;
        private const int DefaultTcpServerMaxConnections = 100;
        private const string DefaultWebConnectionBaseUrl = @"https://{0}";
        private const int DefaultWcfPort = 6133;
        private const string DefaultServerExternalAddress = @"127.0.0.1";
        private const string DefaultServerHostName = @"localhost";
        private const bool DefaultRemoteProxyConfigured = false;
        private const bool DefaultGatewayRemotelyConfigured = false;
        private const int DefaultGatewayPort = 6130;
        private const int DefaultAgentConnectivityUrlStateValue = 0;

        /// <summary>
        /// Initializes a new instance of the ExpressConfigurationConnectComponentsCommand class.
        /// </summary>
        /// <param name="state">The state object that is supposed to be used while executing the command.</param>
        /// <param name="logger">Instance of ISWLogger that should be used to log the activities.</param>
        internal ExpressConfigurationConnectComponentsCommand(ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
        }

        /// <summary>
        /// Connects the central server, WCF server and database.
        /// </summary>
        public override void Execute()
        {
            _log.Info("ExpressConfigurationConnectComponentsCommand: Execute method called.");

            ExecutionSuccess = false;
            try
            {
                // Set the remote proxy configured to false
                _state.ServerSettings.IsOtiProxyConfiguredRemotely = false;

                // Set the hostname property for central server and default port for the tcp port and max connections
                _state.ServerSettings.CommunicationHostAddress = string.IsNullOrEmpty(_state.HostName) ? DefaultServerHostName : _state.HostName;
                // Express mode uses one port for communication, MRC listening and the proxy TCP
                // server. Changing DefaultTcpServerPort moves all three together.
                _state.ServerSettings.CommunicationPort = DefaultTcpServerPort;
                _state.ServerSettings.MrcListeningPort = DefaultTcpServerPort; //In express, both listening and communication ports are same

                _state.ServerSettings.OtiProxySettings.TcpServerPort = DefaultTcpServerPort;
                _state.ServerSettings.OtiProxySettings.MaxTcpServerConnections = DefaultTcpServerMaxConnections;
                _state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl = new System.Uri(string.Format(DefaultWebConnectionBaseUrl, string.IsNullOrEmpty(_state.HostName) ? DefaultServerHostName : _state.HostName));

                // Set the hostname property for remote proxy
                _state.ServerSettings.CslaHost = string.IsNullOrEmpty(_state.HostName) ? DefaultServerHostName : _state.HostName;
                // The user-creation commands pass CslaPort to the user store as text, so they
                // register this port only if they run after this command.
                _state.ServerSettings.CslaPort = DefaultWcfPort;

                _state.ServerSettings.OtiProxyCslaHost = string.IsNullOrEmpty(_state.HostName) ? DefaultServerHostName : _state.HostName;
                _state.ServerSettings.OtiProxyCslaPort = DefaultWcfPort;

                // Set the remaining properties to given default values.
                _state.ServerSettings.MobileGateWayHost = string.IsNullOrEmpty(_state.HostName) ? DefaultServerHostName : _state.HostName;
                // The mobile gateway is reached on the WCF port, 6133, while the gateway's own
                // listening port is set separately to 6130.
                _state.ServerSettings.MobileGatewayPort = DefaultWcfPort;
                // The pairing command sets this flag to true. Whichever of the two runs last
                // decides the stored value.
                _state.ServerSettings.IsGatewayConfiguredRemotely = false;
                _state.ServerSettings.GatewaySettings.GatewayPort = DefaultGatewayPort;

                _state.ServerSettings.OtiProxySettings.AgentConnectivityUrlState = DefaultAgentConnectivityUrlStateValue;                                
            }
            catch (System.Exception exception)
            {
                // Properties assigned before the failing line keep their new values. A failure can
                // leave ServerSettings partly switched to express defaults.
                _log.ErrorFormat("ExpressConfigurationConnectComponentsCommand: Exception caught during execute method. Exception message:{0}, Stack trace: {1}",
                    exception.Message, exception.StackTrace);
                ExecutionSuccess = false;
                LastException = exception;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("ExpressConfigurationConnectComponentsCommand: Execute method called successfully.");
        }
    }
}
