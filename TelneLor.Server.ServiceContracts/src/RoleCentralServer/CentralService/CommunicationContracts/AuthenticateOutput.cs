/*
 * Carries the result of Authenticate: root Guids for three host lists, a byte-array ticket of the
 * same type the other operations accept as their ticket parameter, license and provisioned
 * settings, and whether a password change is required.
 */
using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public class AuthenticateOutput
    {
        [DataMember]
        public Guid PersonalHostListRootId { get; set; }

        [DataMember]
        public Guid GlobalHostListRootId { get; set; }

        [DataMember]
        public Guid UnattendedAgentsListRootId { get; set; }

        [DataMember]
        public byte[] Ticket { get; set; }

        [DataMember]
        public LicenseInfo LicenseInfo { get; set; }

        [DataMember]
        public ProvisionedSettings ProvisionedSettings { get; set; }

        [DataMember]
        public bool IsPasswordChangeRequired { get; set; }
    }
}
