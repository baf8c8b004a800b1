/*
 * Keeps an in-memory whitelist of agents keyed by agent id and decides which callers may connect,
 * using either a shared install-time certificate thumbprint or the agent's own thumbprint.
 * SetValidAgents or CreateNewAgent fill the whitelist. Handlers that the constructor registers
 * with LongPoll change it when approve, block and send-link messages arrive from the central
 * server. Those handlers reach an agent by serializing a protobuf ServerCompositeMessage and
 * sending it over the agent's SignalR connection, if one is set. The send-link handler records the
 * session id on the agent and blocks for up to 30 seconds while OtiUSynchronizer reports the
 * connection result. Losing the LongPoll connection clears the whitelist and tells every connected
 * agent to disconnect.
 */
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using TelneLor.Server.RoleOTIProxy.Common;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.ProtoBuf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine
{
    public class OtiUSessionEngine : IOtiUSessionEngine
    {
        private readonly TimeSpan agentConnectTimeout = TimeSpan.FromSeconds(30); //Timeout to wait agent connect and OTIU GUI rendering

        //секция объявления переменных
        private ISWLogger _logger;

        /// <summary>
        /// Maps agent id to per-agent state. It is not readonly because SetValidAgents swaps in a
        /// whole new dictionary, while the LongPoll handlers and DisconnectAllAgents change the
        /// current one in place.
        /// </summary>
        private ConcurrentDictionary<string, IOtiUSessionConnectionInfo> _otiUSessions;

        /// <summary>
        /// Thumbprint shared by freshly installed agents. IsAgentValid accepts it from a caller
        /// with a blank agent id and from any unblocked known agent.
        /// </summary>
        public string InstallTimeCertificateThumbprint { get; set; }

        public int MaxConnections
        {
            get
            {
                // The setting is read and parsed on every access, so nothing is cached; a value
                // that is not an integer makes int.Parse throw.
                return int.Parse(Setting.GetSetting(CommonConstants.OTIProxy_RemoteHostsMaxConnections).Value);
            }
        }

        //секция конструкторов и инициализации
        public OtiUSessionEngine(ISWLogger logger)
        {
            _otiUSessions = new ConcurrentDictionary<string,IOtiUSessionConnectionInfo>();
            _logger = logger;
            // Each handler receives the message object and reports back by setting message.Result.
            // A handler that returns early on an unknown agent leaves Result unset.
            LongPoll.RegisterExternalProxyHandler<LongPoll.ApproveAgentServerMessage>(ServerApproveAgent);
            LongPoll.RegisterExternalProxyHandler<LongPoll.BlockAgentServerMessage>(ServerBlockAgent);
            LongPoll.RegisterExternalProxyHandler<LongPoll.SendUnattendedLinkToAgentServerMessage>(ServerSentOTIu);
            // When the link to the central server drops, the whitelist is emptied and connected
            // agents are told to disconnect.
            LongPoll.LostConnection += DisconnectAllAgents;
        }

        /// <summary>
        /// Accepts a caller that is new with the install-time thumbprint, or known, unblocked and
        /// presenting either thumbprint. When ignoreBlockAgent is set, a known connected agent
        /// presenting either thumbprint also passes even while blocked, so it can still be
        /// disconnected. Example: agent A is blocked with unique thumbprint X and is connected; (A,
        /// X, false) gives false and (A, X, true) gives true.
        /// </summary>
        public bool IsAgentValid(string agentId, string certificateThumbprint, bool ignoreBlockAgent)
        {
            _logger.DebugFormat("OtiUSessionEngine.IsAgentValid(agentId={0}, certificateThumbprint={1}, isDisconnectRequest={2})", 
                agentId,
                certificateThumbprint,
                ignoreBlockAgent);
            IOtiUSessionConnectionInfo info = null;
            //known agent asking for connection
            var isKnownAgent = !string.IsNullOrWhiteSpace(agentId) && _otiUSessions.TryGetValue(agentId, out info);
            //new agent asking for connection
            var isNewAgentAskingForConnectionWithValidInstallTimeCertificate =
                certificateThumbprint == InstallTimeCertificateThumbprint && string.IsNullOrWhiteSpace(agentId);
            //Install time certificate is thumb print and is valid and agent id is white list
            var isKnownAgentWithValidInstallTimeCertificate = isKnownAgent &&
                InstallTimeCertificateThumbprint == certificateThumbprint && info.IsBlocked == false;
            //known agent has valid certificate and agent id is white list
            var isKnownAgentWithValidUniqueCertificate = isKnownAgent
                                        && info.UniqueCertificateThumbprint == certificateThumbprint &&
                                        info.IsBlocked == false;

            var isKnownAgentWantToDisconnect = ignoreBlockAgent &&
                                               isKnownAgent != false &&
                                               (certificateThumbprint == info.UniqueCertificateThumbprint ||
                                                InstallTimeCertificateThumbprint == certificateThumbprint) &&
                                               info.SignalROtiUConnectionInfo != null;

            _logger.DebugFormat("OtiUSessionEngine.IsAgentValid results: knownAgent={0}, newAgentWithValidInstallTimeCertificate={1}, knownAgentWithInstallTimeCertificate={2}, knownAgentWithUniqueCertificate={3}, knownAgentWantToDisconnect={4}",
                isKnownAgent,
                isNewAgentAskingForConnectionWithValidInstallTimeCertificate,
                isKnownAgentWithValidInstallTimeCertificate,
                isKnownAgentWithValidUniqueCertificate,
                isKnownAgentWantToDisconnect);

            if(isNewAgentAskingForConnectionWithValidInstallTimeCertificate || 
                isKnownAgentWithValidInstallTimeCertificate ||
                isKnownAgentWithValidUniqueCertificate)
            {
                return true;
            }

            if (isKnownAgentWantToDisconnect)
            {
                return true;
            }

            return false;
        }

        public string CreateNewAgent(string computerName)
        {
            // Blocks until the central server replies with the new id. The new entry has no unique
            // thumbprint yet; ServerApproveAgent sets one later.
            var agentId = LongPoll.SendMessageToCentralServer(new LongPoll.AgentOnlineProxyMessage { ComputerName = computerName }).Result.ToString("D");

            // The indexer replaces any existing entry with the same id.
            _otiUSessions[agentId] = new OtiUSessionConnectionInfo(agentId);
            _logger.DebugFormat("New Agent ID is [{0}]", agentId);
            return agentId;
        }

        public IOtiUSessionConnectionInfo RegisterSession(string agentId)
        {
            IOtiUSessionConnectionInfo info;
            // Only looks up the entry and adds nothing. An unknown id returns null, which the
            // caller has to handle.
            if (!_otiUSessions.TryGetValue(agentId, out info))
            {
                _logger.DebugFormat("Agent is not found in list of allowed agents. ID={0}", agentId);
            }

            _logger.DebugFormat("Added session information about agent [{0}]", agentId);

            return info;
        }

        public void SetValidAgents(List<AgentIdentity> agents)
        {
            // A null list empties the whitelist, the same as an empty list.
            agents = agents ?? new List<AgentIdentity>();
            var newOtiUSessions = new ConcurrentDictionary<string, IOtiUSessionConnectionInfo>();

            // Entries are rebuilt from scratch, so connections and stored session ids from the
            // previous entries are not carried over. If an AgentId repeats, the last entry wins.
            foreach (var agent in agents)
            {
                newOtiUSessions[agent.AgentId] = new OtiUSessionConnectionInfo(agent.AgentId)
                {
                    UniqueCertificateThumbprint = agent.CertificateThumbprint,
                    IsBlocked = agent.IsBlocked
                };
            }
            _logger.InfoFormat("Setting new whitelist with {0} agents.", agents.Count);
            // A single reference swap, so a lookup made after it sees the whole new whitelist.
            _otiUSessions = newOtiUSessions;
        }

        public IOtiUSessionConnectionInfo GetInfoBySignalRID(string signalRID)
        {
            // Scans all entries in turn and returns the first whose live connection has this id,
            // or null when none matches.
            IOtiUSessionConnectionInfo result = _otiUSessions.Values.FirstOrDefault(o => o.SignalROtiUConnectionInfo != null && o.SignalROtiUConnectionInfo.ConnectionId == signalRID);

            return result;
        }

        public IOtiUSessionConnectionInfo GetInfoByAgentID(string agentID)
        {
            // Unlike the TryGetValue lookups elsewhere, the indexer throws KeyNotFoundException
            // for an unknown id.
            return _otiUSessions[agentID];
        }

        /// <summary>
        /// Unblocks the agent and stores its new unique thumbprint. If the agent is connected and
        /// the message carries certificate bytes, it then pushes the certificate to the agent,
        /// base64-encoded, in a SET_CERT message.
        /// </summary>
        private void ServerApproveAgent(LongPoll.ApproveAgentServerMessage message)
        {
            _logger.InfoFormat("Putting agent {0} certificate {1} to whitelist.", message.AgentId, message.CertificateThumbprint);
            IOtiUSessionConnectionInfo connectionInfo;
            if (!_otiUSessions.TryGetValue(message.AgentId, out connectionInfo))
            {
                _logger.ErrorFormat("Agent id {0} sended from server is not found in whitelist", message.AgentId);
                return;
            }

            connectionInfo.UniqueCertificateThumbprint = message.CertificateThumbprint;
            connectionInfo.IsBlocked = false;

            var signalRConnectionInfo = connectionInfo.SignalROtiUConnectionInfo;
            if (signalRConnectionInfo != null && message.UniqueCertificate != null)
            {
                var certData = Convert.ToBase64String(message.UniqueCertificate);
                var serverMessage = new ServerCompositeMessage
                {
                    set_cert = new SetCertificate()
                    {
                        client_certificate = certData
                    },
                    type = ServerCompositeMessage.Type.SET_CERT
                };

                var message2 = ProtobufHelper.Serialize(serverMessage);
                _logger.DebugFormat("Sending certificate to agent {0}.", message.AgentId);
                signalRConnectionInfo.Send(message2);
            }
            // Set to true whether or not the certificate was sent, because the whitelist change
            // alone counts as success.
            message.Result = true;
        }

        /// <summary>
        /// The entry stays in the whitelist marked as blocked, so IsAgentValid rejects the agent
        /// except through the ignoreBlockAgent disconnect path.
        /// </summary>
        private void ServerBlockAgent(LongPoll.BlockAgentServerMessage message)
        {
            _logger.InfoFormat("Removing agent {0} from whitelist.", message.AgentId);
            IOtiUSessionConnectionInfo connectionInfo;
            if (!_otiUSessions.TryGetValue(message.AgentId, out connectionInfo))
            {
                _logger.ErrorFormat("Agent id {0} sended from server is not found in whitelist", message.AgentId);
                return;
            }

            connectionInfo.IsBlocked = true;
            _logger.DebugFormat("Agent {0} is removed from whitelist.", message.AgentId);

            // Remote sessions are stopped before the agent is told to disconnect, and
            // StopOtiSessions also empties the agent's stored session ids.
            StopOtiSessions(connectionInfo);

            DisconnectAgent(message.AgentId, message.Reason);
            message.Result = true;
        }

        /// <summary>
        /// Runs synchronously and can hold the calling thread for up to agentConnectTimeout while
        /// it waits for the agent's connection result.
        /// </summary>
        private void ServerSentOTIu(LongPoll.SendUnattendedLinkToAgentServerMessage message)
        {
            _logger.InfoFormat("Handling request SendUnattendedLinkToAgent AgentID={0}, SessionID={1}, LinkForAgent={2}",
                message.AgentId, message.SessionId, message.Link);

            IOtiUSessionConnectionInfo connectionInfo;
            if (!_otiUSessions.TryGetValue(message.AgentId, out connectionInfo))
            {
                _logger.ErrorFormat("Agent id {0} sended from server is not found in whitelist", message.AgentId);
                return;
            }

            //send otiu connect request to agent
            var connectionInfoSignalR = connectionInfo.SignalROtiUConnectionInfo;
            // With no connection the link is not sent, but the session id is still stored and the
            // wait still runs. The result then stays NotConnected unless the wait token is
            // completed.
            if (connectionInfoSignalR != null)
            {
                var serverMessage = new ServerCompositeMessage
                                    {
                                        connect_oti = new ConnectOTI
                                                      {
                                                          oti_url = message.Link
                                                      },
                                        type = ServerCompositeMessage.Type.CONNECT_OTI
                                    };

                var message2 = ProtobufHelper.Serialize(serverMessage);
                _logger.InfoFormat("Sending OTIU connect to agent {0}. URL {1}", message.AgentId, message.Link);
                connectionInfoSignalR.Send(message2);
            }
            else
            {
                _logger.Debug("Agent has not set connection.");
            }

            //Store otiu session id for further LostConnect handling
            if (!connectionInfo.OtiUSessionIds.Contains(message.SessionId))
            {
                _logger.DebugFormat("Store Oti session [{0}]", message.SessionId);
                connectionInfo.OtiUSessionIds.Add(message.SessionId);
            }

            //wait for agent connected to OTI Url
            var result = LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType.NotConnected;

            Task<LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType> waitingTask;
            // The token is keyed by session and agent id. A refused registration, which the log
            // reports as an existing token, answers the caller with InSession without waiting.
            if (!OtiUSynchronizer.Instance.RegisterWaitToken(new[] { message.SessionId, message.AgentId },
                out waitingTask))
            {
                _logger.DebugFormat("Wait token for agentId={0},sessionId={1} already exist.", message.AgentId, message.SessionId);
                message.Result = LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType.InSession;
                return;
            }

            _logger.DebugFormat("Wait for agent {0} connected", message.AgentId);
            // Wait returns when the task completes or 30 seconds pass, and IsCompleted tells the
            // two apart.
            waitingTask.Wait(agentConnectTimeout);
            if (waitingTask.IsCompleted)
            {
                result = waitingTask.Result;
            }
            _logger.DebugFormat("Agent {0} connection result is {1}.", message.AgentId, result);

            // Removed by session id on both the completed and the timed-out path.
            OtiUSynchronizer.Instance.RemoveWaitToken(message.SessionId);
            message.Result = result;
        }

        /// <summary>
        /// Maps the LongPoll disconnect reason onto the protobuf enum and sends a DISCONNECT_AGENT
        /// message. An unmapped reason is logged and throws ArgumentException before anything is
        /// sent.
        /// </summary>
        private void DisconnectAgentInter(ISignalROtiUConnectionInfo connectionInfo, LongPoll.BlockAgentServerMessage.DisconnectReason reasonToDisconnect)
        {
            var message = new ServerCompositeMessage();
            message.disconnect_agent = new DisconnectAgent();

            switch (reasonToDisconnect)
            {
                case LongPoll.BlockAgentServerMessage.DisconnectReason.Unknown:
                    message.disconnect_agent.reason = global::TelneLor.Server.RoleOTIProxy.Common.SignalR.ProtoBuf.DisconnectAgent.DisconnectReason.UNKNOWN;
                    break;
                case LongPoll.BlockAgentServerMessage.DisconnectReason.AgentBlocked:
                    message.disconnect_agent.reason = global::TelneLor.Server.RoleOTIProxy.Common.SignalR.ProtoBuf.DisconnectAgent.DisconnectReason.AGENT_BLOCKED;
                    break;
                case LongPoll.BlockAgentServerMessage.DisconnectReason.AgentRemoved:
                    message.disconnect_agent.reason = global::TelneLor.Server.RoleOTIProxy.Common.SignalR.ProtoBuf.DisconnectAgent.DisconnectReason.AGENT_REMOVED;
                    break;
                case LongPoll.BlockAgentServerMessage.DisconnectReason.LongPollDown:
                    message.disconnect_agent.reason = global::TelneLor.Server.RoleOTIProxy.Common.SignalR.ProtoBuf.DisconnectAgent.DisconnectReason.LONGPOLL_DOWN;
                    break;
                default:
                    _logger.ErrorFormat("Unknown disconnect type [{0}]", reasonToDisconnect);
                    throw new ArgumentException("Unknown disconnect type");
            }
            
            message.type = ServerCompositeMessage.Type.DISCONNECT_AGENT;

            var messageSerialized = ProtobufHelper.Serialize(message);
            connectionInfo.Send(messageSerialized);
        }

        /// <summary>
        /// Sends nothing when the agent is unknown or has no live connection, and does not change
        /// the whitelist entry.
        /// </summary>
        private void DisconnectAgent(string agentId, LongPoll.BlockAgentServerMessage.DisconnectReason reasonToDisconnect)
        {
            _logger.DebugFormat("Agent with Id [{0}] is going to be disconnected.", agentId);

            IOtiUSessionConnectionInfo connectionInfo;
            if (!_otiUSessions.TryGetValue(agentId, out connectionInfo))
            {
                _logger.ErrorFormat("Cannot find OtiU connection for agent [{0}].", agentId);
                return;
            }

            var otiUConnectionInfo = connectionInfo.SignalROtiUConnectionInfo;
            if (otiUConnectionInfo != null)
            {
                _logger.DebugFormat("Send Agent disconnect with Id [{0}] and reason to disconnect [{1}].", agentId, reasonToDisconnect);
                DisconnectAgentInter(otiUConnectionInfo, reasonToDisconnect);
            }
            else
            {
                _logger.Debug("Agent has not set connection.");
            }
        }

        /// <summary>
        /// Disconnect all agents from proxy (due to restart or lost connection to core)
        /// </summary>
        public void DisconnectAllAgents()
        {
            _logger.Info("Reseting whitelist.");

            // The snapshot is taken before Clear so the loop still has the connections. Afterwards
            // IsAgentValid knows no agents until SetValidAgents or CreateNewAgent adds them again.
            var agents = _otiUSessions.ToArray();
            _otiUSessions.Clear();

            _logger.DebugFormat("Disconnecting all agents from proxy. AgentsCount={0}", agents.Length);
            foreach (var keyValuePair in agents)
            {
                var connection = keyValuePair.Value.SignalROtiUConnectionInfo;

                if (connection != null)
                {
                    // DisconnectAgentInter maps LongPollDown, so this call does not reach its
                    // ArgumentException.
                    DisconnectAgentInter(connection, LongPoll.BlockAgentServerMessage.DisconnectReason.LongPollDown);
                }
            }
        }

        /// <summary>
        /// Stops each stored session that still appears in OtiSessionList and drops every stored
        /// id, whether it was found or not.
        /// </summary>
        private void StopOtiSessions(IOtiUSessionConnectionInfo connectionInfo)
        {
            _logger.DebugFormat("Stop internet sessions for agent [{0}]", connectionInfo.AgentId);
            var list = OtiSessionList.GetSessionList();
            // ToArray copies the ids because the loop removes them from the same list.
            foreach (var sessionId in connectionInfo.OtiUSessionIds.ToArray())
            {
                _logger.DebugFormat("Search for internet session with id [{0}]", sessionId);
                var currentSession = list.FirstOrDefault(el => el.SessionId == sessionId);

                if (currentSession != null)
                {
                    _logger.DebugFormat("Stop internet session with id [{0}]", sessionId);
                    //Internal session, not otou session
                    OtiSession.StopSession(sessionId, true);
                }

                if (connectionInfo.OtiUSessionIds.Contains(sessionId))
                {
                    connectionInfo.OtiUSessionIds.Remove(sessionId);
                }
            }
        }
    }
}
