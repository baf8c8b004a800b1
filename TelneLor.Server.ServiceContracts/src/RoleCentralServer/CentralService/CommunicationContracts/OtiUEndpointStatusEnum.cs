/*
 * Approval-state filter for GetRootOtiUHostList. The value 3 has no member, and because EnumMember
 * enums are written by name, an unnamed value cannot be serialized.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public enum OtiUEndpointStatusEnum
    {
        [EnumMember]
        Undefined          = 0,
        [EnumMember]
        WaitingForApproval = 1,
        [EnumMember]  
        Approved           = 2,
        [EnumMember]
        Blocked            = 4
    }
}
