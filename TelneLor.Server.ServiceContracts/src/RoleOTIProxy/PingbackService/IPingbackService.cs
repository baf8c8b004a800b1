/*
 * One-operation contract that takes a session base URL string and returns a string. Its namespace
 * is written out as a literal that matches Constants.DefaultContractNamespace, so changing one
 * does not change the other.
 */
using System.ServiceModel;

namespace TelneLor.Server.ServiceContracts.RoleOTIProxy.PingbackService
{
    [ServiceContract(SessionMode = SessionMode.NotAllowed, Namespace = "http://contracts.example/oti/centralserver")]
    public interface IPingbackService
    {
        [OperationContract]
        string CheckOtiProxyConnectivity(string otisessionBaseUrl);
    }
}
