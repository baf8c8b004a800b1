/*
 * Holds the mutable state that the session engine keeps for each whitelisted agent: its id, its
 * own certificate thumbprint, a block flag, its live SignalR connection and its remote session
 * ids.
 */
using TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using System.Collections.Generic;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine
{
    public class OtiUSessionConnectionInfo : IOtiUSessionConnectionInfo
    {
        public string AgentId { get; set; }

        public string UniqueCertificateThumbprint { get; set; }

        public bool IsBlocked { get; set; }

        public ISignalROtiUConnectionInfo SignalROtiUConnectionInfo { get; set; }

        public List<string> OtiUSessionIds { get; set; }

        public OtiUSessionConnectionInfo(string agentId)
        {
            // The list starts empty and gains session ids as session links are sent to the agent.
            OtiUSessionIds = new List<string>(1);
            AgentId = agentId;
        }
    }
}
