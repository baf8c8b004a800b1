/*
 * Selects which root host list GetRootHostList returns: the user's own or the global one.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public enum HostListType
    {
        [EnumMember]
        User = 0,
        [EnumMember]
        Global = 1,
    }
}
