/*
 * Returns the unattended agents that match an availability state and an agent status, wrapped in a
 * list DTO. Availability is reduced to a flag that is true only for Online, so every other state
 * filters the same way.
 */
using System.Collections.Generic;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation.HostLists
{
    public class UnatendedAgentsProcessor : IUnatendedAgentsProcessor
    {
        public UnattendedAgentListDto GetRootHostList(OtiUEndpointAvailabilityEnum availState, UnattendedAgent.AgentStatus status)
        {
            List<UnattendedAgentDTO> list = UnattendedAgentList.GetUnattendedAgentsByFilterAsDto(availState == OtiUEndpointAvailabilityEnum.Online, status);
            return new UnattendedAgentListDto
                   {
                       UnattendedAgents = list
                   };
        }
    }
}
