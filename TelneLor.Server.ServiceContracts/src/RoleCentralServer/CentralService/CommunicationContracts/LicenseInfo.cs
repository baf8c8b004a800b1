/*
 * Copies license details to the client inside AuthenticateOutput. It holds only auto-properties
 * with no checks, so any agreement between Expiration and ExpirationDaysLeft, or among the version
 * fields, depends entirely on whoever fills it.
 */
using System;
using System.Runtime.Serialization;
using TelneLor.Server.Common.Licensing;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public class LicenseInfo
    {
        [DataMember]
        public string ActivationKey { get; set; }

        [DataMember]
        public string CustomerId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public DateTime Expiration { get; set; }

        [DataMember]
        public int ExpirationDaysLeft { get; set; }

        [DataMember]
        public Version InstalledProductVersion { get; set; }

        [DataMember]
        public string InstalledProductVersionSpecification { get; set; }

        [DataMember]
        public uint LicenseFamilyId { get; set; }

        /// <summary>
        /// LicenseType comes from the shared licensing namespace, so changing that enum changes
        /// this contract as well.
        /// </summary>
        [DataMember]
        public LicenseType LicenseType { get; set; }

        [DataMember]
        public int LicenseVersion { get; set; }

        /// <summary>
        /// Sent as a plain int, so the contract names none of its values.
        /// </summary>
        [DataMember]
        public int UserLicenseType { get; set; }

        [DataMember]
        public DateTime MaintenanceExpiration { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductVersion { get; set; }

        [DataMember]
        public bool Upgradable { get; set; }

        [DataMember]
        public bool IsOtiEnabled { get; set; }
    }
}
