/*
 * Declares the contracts for agent-side session handling: an engine that takes a list of valid
 * agent identities, checks an agent id against a certificate hash, creates and registers agents
 * and finds their connection info by agent id or SignalR id, plus the per-agent record it hands
 * back.
 */
using System.Collections.Generic;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine.Interfaces
{
    public interface IOtiUSessionConnectionInfo
    {
        string AgentId { get; set; }
        bool IsBlocked { get; set;  }
        string UniqueCertificateThumbprint { get; set; }
        /// <summary>
        /// One agent record carries a list of session ids, not a single id.
        /// </summary>
        List<string> OtiUSessionIds { get; set; }
        ISignalROtiUConnectionInfo SignalROtiUConnectionInfo { get; set; }


    }

    public interface IOtiUSessionEngine
    {
        bool IsAgentValid(string agentId, string certificateHash, bool isDisconnectRequest);

      string CreateNewAgent(string computerName);
      IOtiUSessionConnectionInfo RegisterSession(string agentId);
        void SetValidAgents(List<AgentIdentity> agents);
        /// <summary>
        /// gets the session info from the SignalR ID
        /// </summary>
        IOtiUSessionConnectionInfo GetInfoBySignalRID(string signalRID);
    IOtiUSessionConnectionInfo GetInfoByAgentID(string agentID);
      void DisconnectAllAgents();

    string InstallTimeCertificateThumbprint { get; set; }

    int MaxConnections { get; }
    

    }
}
