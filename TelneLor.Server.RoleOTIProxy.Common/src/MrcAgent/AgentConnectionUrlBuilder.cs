/*
 * Builds the address an agent uses to join a session. It takes the SignalR server Uri from the
 * injected settings provider and appends a sessionId query parameter.
 */
using TelneLor.Server.RoleOTIProxy.Common.MrcAgent.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.Common.MrcAgent
{
    public class AgentConnectionUrlBuilder : IAgentConnectionUrlBuilder
    {
        private ISignalRServerConfigurationSettingsProvider _signalRServerConfigurationSettingsProvider;

        public AgentConnectionUrlBuilder()
        {
        }

        public AgentConnectionUrlBuilder(ISignalRServerConfigurationSettingsProvider signalRServerConfigurationSettingsProvider)
        {
            _signalRServerConfigurationSettingsProvider = signalRServerConfigurationSettingsProvider;
        }

        public string BuildUrl(string sessionId)
        {
            return string.Format("{0}?sessionId={1}", _signalRServerConfigurationSettingsProvider.Uri, sessionId);
        }
    }
}
