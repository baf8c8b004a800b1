/*
 * Holds the XML namespace string shared by the service and data contracts.
 */
namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    public class Constants
    {
        public const string DefaultContractNamespace = "http://contracts.example/oti/centralserver";
    }
}
