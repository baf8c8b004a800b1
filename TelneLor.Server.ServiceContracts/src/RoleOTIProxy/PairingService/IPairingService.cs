/*
 * Adds an operation returning the TCP server port number to the inherited pairing operations,
 * under the same contract namespace.
 */
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared;
using System.ServiceModel;

namespace TelneLor.Server.ServiceContracts.RoleOTIProxy.PairingService
{
    [ServiceContract(Namespace = Constants.DefaultContractNamespace, SessionMode = SessionMode.NotAllowed)]
    public interface IPairingService : IPairingServiceBase
    {
        [OperationContract]
        int GetTcpServerPortNumber();
    }
}
