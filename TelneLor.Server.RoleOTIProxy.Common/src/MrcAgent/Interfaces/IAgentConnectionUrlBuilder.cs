/*
 * Contract for producing an agent connection URL from a session identifier.
 */
namespace TelneLor.Server.RoleOTIProxy.Common.MrcAgent.Interfaces
{
    public interface IAgentConnectionUrlBuilder
    {
        string BuildUrl(string sessionId);
    }
}
