/*
 * Describes the reply to a download-link request as a status and an agent URL. The status enum
 * uses the shared contract namespace while the class keeps the default one.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract(Namespace = Constants.DefaultContractNamespace)]
    public enum EndUserOtiUDownloadLinkInfoStatus
    {
        [EnumMember]
        DownloadLinkSuccess = 0,
        /// <summary>
        /// Takes the implicit value 1.
        /// </summary>
        [EnumMember]
        DownloadLinkCentralServerIsNotPairedWithProxy,
    }

    [DataContract]
    public class EndUserOtiUDownloadLinkInfo
    {
        [DataMember]
        public EndUserOtiUDownloadLinkInfoStatus Status { get; set; }

        [DataMember]
        public string AgentUrl { get; set; }
    }
}
