/*
 * Returns the unattended-agent configuration from GetUnattendedConfig as a status plus raw bytes.
 * The status enum uses the shared contract namespace while the class keeps the default one.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract(Namespace = Constants.DefaultContractNamespace)]
    public enum UnattendedConfigStatus
    {
        [EnumMember]
        Success = 0,
        [EnumMember]
        CannotReadConfigurationFile,
        [EnumMember]
        CentralServerIsNotPairedWithProxy
    }

    [DataContract]
    public class UnattendedConfig
    {
        [DataMember]
        public UnattendedConfigStatus Status { get; set; }
    
        [DataMember]
        public byte[] Config { get; set; }

        /// <summary>
        /// Status-only form that leaves Config null, so a reader should check Status before using
        /// Config.
        /// </summary>
        public UnattendedConfig(UnattendedConfigStatus status)
        {
            Status = status;
        }

        public UnattendedConfig(UnattendedConfigStatus status, byte[] config)
        {
            Status = status;
            Config = config;
        }
    }
}
