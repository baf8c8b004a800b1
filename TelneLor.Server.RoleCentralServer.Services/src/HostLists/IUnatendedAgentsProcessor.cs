/*
 * Declares one query that returns an UnattendedAgentListDto filtered by endpoint availability and
 * agent status.
 */
namespace TelneLor.Server.RoleCentralServer.Services.Implementation.HostLists
{
    using BusinessObjects;
    using ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;

    public interface IUnatendedAgentsProcessor
    {
        UnattendedAgentListDto GetRootHostList(OtiUEndpointAvailabilityEnum availState, UnattendedAgent.AgentStatus status);
    }
}
