/*
 * Contract named UnattendedAgentsManagement for unattended agents. It lists endpoints filtered by
 * availability and approval state, fetches the agent download link and the unattended
 * configuration, and acquires a session to a target computer and user. Each call carries the
 * ticket and stands alone because sessions are not allowed.
 */
using System;
using System.ServiceModel;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.Interfaces
{
    [ServiceContract(Namespace = Constants.DefaultContractNamespace,
       SessionMode = SessionMode.NotAllowed, Name = "UnattendedAgentsManagement")]
    public interface ICentralServerOTIu
    {
        [OperationContract]
        byte[] GetRootOtiUHostList(
            OtiUEndpointAvailabilityEnum availState,
            OtiUEndpointStatusEnum state,
            byte[] ticket);

        [OperationContract]
        EndUserOtiUDownloadLinkInfo GetEndUserOtiUDownloadLinkInfo(byte[] ticket);

        [OperationContract]
        UnattendedConfig GetUnattendedConfig(byte[] ticket);

        [OperationContract]
        SessionInformation AcquireUnattendedOtiSession(Guid targetComputerId, string targetComputerUserName, byte[] ticket);
    }
}
