/*
 * Availability filter for GetRootOtiUHostList, choosing offline or online endpoints.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public enum OtiUEndpointAvailabilityEnum
    {
        [EnumMember]
        Offline = 0,
        [EnumMember]
        Online  = 1
    }
}
