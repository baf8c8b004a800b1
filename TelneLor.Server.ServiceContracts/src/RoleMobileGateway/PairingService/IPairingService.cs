using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared;
using System.ServiceModel;

namespace TelneLor.Server.ServiceContracts.RoleMobileGateway.PairingService
{
    /// <summary>
    /// The Mobile Gateway's pairing service: the inherited pairing operations, with the same
    /// namespace and stateless mode.
    /// </summary>
    [ServiceContract(Namespace = Constants.DefaultContractNamespace, SessionMode = SessionMode.NotAllowed)]
    public interface IPairingService : IPairingServiceBase
    {
    }
}
