/*
 * Ticket refresh interval and attempt count sent to the client in AuthenticateOutput; no range is
 * enforced, so zero or negatives pass.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public class ProvisionedSettings
    {
        [DataMember]
        public int TicketRefreshIntervalInMinutes { get; set; }

        [DataMember]
        public int TicketRefreshAttempts { get; set; }
    }
}
