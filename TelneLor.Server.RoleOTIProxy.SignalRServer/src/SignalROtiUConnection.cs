/*
 * Runs the SignalR persistent-connection endpoint for unattended agents. AuthorizeRequest gates
 * each request by long-poll state, a connection cap and a client-certificate check, and the
 * connect, reconnect and disconnect callbacks keep a static set of active connection IDs that
 * every instance shares under one lock. Binary frames are protobuf AgentCompositeMessage values,
 * dispatched by type to handlers that reply with ServerCompositeMessage frames on the same
 * connection. Identification registers a session whose SignalROtiUConnectionInfo is this instance,
 * and disconnect clears that link and reports the agent offline through LongPoll. The static
 * Logger and OtiUSessionEngine must be assigned before any request arrives, which
 * SignalRServer.SetUp does.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNet.SignalR;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TelneLor.Server.Common;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.ProtoBuf;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.RoleOTIProxy.Common;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.SignalRServer.Server
{
    /// <summary>
    /// A class to keep track of information pre connection currently being 
    /// used by signalR.
    /// </summary>
    public class SignalROtiUConnection : PersistentConnection, ISignalROtiUConnectionInfo
    {
        /// <summary>
        /// Query-string key carrying the agent ID; an empty or whitespace value marks a first-time
        /// agent in ProceedAgentIdentification.
        /// </summary>
        private const string AgentIdQueryStringKey = "AgentID";
        /// <summary>
        /// Static, so one logger serves every instance; it is null until assigned.
        /// </summary>
        public static ISWLogger Logger { get; set; }

        /// <summary>
        /// Static engine supplying MaxConnections, agent validation and the session registry used
        /// by every handler here.
        /// </summary>
        public static IOtiUSessionEngine OtiUSessionEngine { get; set; }

        protected override Task OnConnected(IRequest request, string connectionId)
        {
            // The Add and the Count check share one lock, so concurrent connects can't both slip
            // under the cap. For example, with MaxConnections 100 and 100 IDs present, this Add
            // makes 101 > 100 and the connect is refused.
            lock (locker)
            {
                activeConnectionsIds.Add(connectionId);
                if (activeConnectionsIds.Count > OtiUSessionEngine.MaxConnections)
                {
                    var agentId = request.QueryString[AgentIdQueryStringKey];
                    var message = $"SignalROtiUConnection - Incomming new connection was SILENTLY refused: numberOfConnections={activeConnectionsIds.Count}, agentID={agentId}, IP={GetAgentIP(request)}";
                    Logger.Warn(message);
                    // The refusal surfaces only as an exception to SignalR; no error frame is sent
                    // to the client.
                    throw new Exception(message);
                }
            }

            // Logging runs on a thread-pool task, so the callback returns without waiting for it.
            return Task.Factory.StartNew(() =>
            {
                var agentId = request.QueryString[AgentIdQueryStringKey];
                Logger.Debug($"SignalROtiUConnection - OTIu Client connected connectionId - [{connectionId}], agentId - [{agentId}]");
            });

        }

        protected override Task OnReconnected(IRequest request, string connectionId)
        {
            lock (locker)
            {
                // HashSet ignores duplicates, so an ID still present counts once; reconnects are
                // capped earlier, in AuthorizeAgaintsConnectionsLimit.
                activeConnectionsIds.Add(connectionId);
            }
            return base.OnReconnected(request, connectionId);
        }

        /// <summary>
        /// Checks run in order and the first failure rejects, so the certificate check is reached
        /// only when long poll is online and the cap allows.
        /// </summary>
        protected override bool AuthorizeRequest(IRequest request)
        {
            if (LongPoll.IsLongPollOffline)
            {
                // Reject any new connections if longpoll is lost. First try to login the proxy
                return false;
            }

            if (!AuthorizeAgaintsConnectionsLimit(request))
            {
                return false;
            }

            if (!AuthorizeAgaintsWhitelist(request))
            {
                return false;
            }

            return true;
        }

        private bool AuthorizeAgaintsConnectionsLimit(IRequest request)
        {
            var agentId = request.QueryString[AgentIdQueryStringKey];
            // The last URL segment names the SignalR transport action; requests ending in anything
            // other than "connect" or "reconnect" are never capped here.
            var isNewConnection = request.Url.Segments.Last() == "connect";
            var isReconnect = request.Url.Segments.Last() == "reconnect";
            var numberOfConnections = activeConnectionsIds.Count;

            // Uses >= because the incoming connection is not yet counted: with MaxConnections 100
            // and 100 active, a new connect is refused.
            if (isNewConnection && (numberOfConnections >= OtiUSessionEngine.MaxConnections))
            {
                Logger.WarnFormat("SignalROtiUConnection - Incomming new connection was refused because limit of maximum connections has been reach: numberOfConnections={0}, agentID={1}, IP={2}", numberOfConnections, agentId, GetAgentIP(request));
                return false;
            }
            // At the cap a reconnect is still allowed when the agent's session already holds a
            // connection info, so known agents can return.
            if (isReconnect && (numberOfConnections >= OtiUSessionEngine.MaxConnections))
            {
                IOtiUSessionConnectionInfo connectionInfoByAgentID = null;
                connectionInfoByAgentID = OtiUSessionEngine.GetInfoByAgentID(agentId);
                // True when the engine knows no such agent or its session has no connection link;
                // either way the reconnect is refused.
                if (!(connectionInfoByAgentID?.SignalROtiUConnectionInfo != null))
                {
                    Logger.WarnFormat("SignalROtiUConnection - Incomming reconnect connection was refused because limit of maximum connections has been reach: numberOfConnections={0}, agentID={1}, IP={2}", numberOfConnections, agentId, GetAgentIP(request));
                    return false;
                }
            }

            return true;
        }

        private bool AuthorizeAgaintsWhitelist(IRequest request)
        {
            var agentId = request.QueryString[AgentIdQueryStringKey];
            // The HttpListenerContext is looked up in the OWIN environment under its type's full
            // name.
            var context = request.Environment[typeof(HttpListenerContext).FullName] as HttpListenerContext;
            // Null when the client presented no certificate in the TLS handshake.
            var clientCertificate = context.Request.GetClientCertificate();
            if (clientCertificate == null)
            {
                Logger.WarnFormat("SignalROtiUConnection - Incomming connection was refused because no client certificate: agentID={0}, IP={1}", agentId, GetAgentIP(request));
                return false;
            }

            var isAbort = request.Url.Segments.Last() == "abort";
            // The certificate thumbprint is validated against the agent ID; the abort flag is
            // passed on for IsAgentValid to handle.
            var result = OtiUSessionEngine.IsAgentValid(agentId, clientCertificate.Thumbprint, isAbort);
            if (!result)
                Logger.WarnFormat("SignalROtiUConnection - Incomming connection was refused because agent has not been validated: agentID={0}, IP={1}", agentId, GetAgentIP(request));

            return result;
        }

        protected override Task OnDisconnected(IRequest request, string connectionId)
        {
            // The ID is removed first, so the cap frees up before the background offline
            // notification runs.
            lock (locker)
            {
                activeConnectionsIds.Remove(connectionId);
            }
            return Task.Factory.StartNew(() =>
            {
                Logger.DebugFormat("SignalROtiUConnection - Connection is gone offline [{0}]", connectionId);
                var agentConnection = OtiUSessionEngine.GetInfoBySignalRID(connectionId);
                if (agentConnection != null)
                {
                    var agentId = agentConnection.AgentId;
                    Logger.DebugFormat("SignalROtiUConnection - Agent is gone offline [{0}]", agentId);
                    LongPoll.SendMessageToCentralServer(new LongPoll.AgentOfflineProxyMessage
                    {
                        AgentId = agentId
                    });
                    // Clearing the link stops the session pointing at this instance and makes the
                    // at-cap reconnect check refuse this agent until it identifies again.
                    agentConnection.SignalROtiUConnectionInfo = null;
                }
            });
        }

        /// <summary>
        /// Any exception escaping processing, including a failed deserialize, is logged without
        /// details and swallowed inside the task.
        /// </summary>
        protected override Task OnReceivedBinary(IRequest request, string connectionId, byte[] data)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    this.ProcessOtiUAgentReceivedBinary(request, connectionId, data);
                }
                catch (Exception)
                {
                    Logger.ErrorFormat("Error during processing data from agent");
                }
            });
        }

        protected void ProcessOtiUAgentReceivedBinary(IRequest request, string connectionId, byte[] data)
        {
            AgentCompositeMessage message = ProtobufHelper.Deserialize<AgentCompositeMessage>(data);

            // AGENT_IDENT and APPROVAL failures send the client a server error frame, AGENT_ERROR
            // failures are only logged, and VERSION failures fall through to the catch in
            // OnReceivedBinary.
            switch (message.type)
            {
                case AgentCompositeMessage.Type.AGENT_IDENT:
                    {
                        try
                        {
                            this.ProceedAgentIdentification(request, connectionId, message);
                        }
                        catch (Exception e)
                        {
                            Logger.Error($"Error in processing AGENT_IDENT message: {e.ToString()}");
                            this.SendServerErrorToClient(connectionId, ServerError.TelnoNiaErrorCode.TELNONIA_UNKNOWN_ERROR);
                        }
                        break;
                    }
                case AgentCompositeMessage.Type.VERSION:
                    {
                        this.ProceedAgentVersion(connectionId, message);
                        break;
                    }
                case AgentCompositeMessage.Type.APPROVAL:
                    {
                        try
                        {
                            this.ProceedAgentApproval(connectionId, message);
                        }
                        catch (Exception e)
                        {
                            Logger.Error($"Error in processing APPROVAL message: {e.ToString()}");
                            this.SendServerErrorToClient(connectionId, ServerError.TelnoNiaErrorCode.AGENT_APPROVAL_ERROR);
                        }
                        break;
                    }
                case AgentCompositeMessage.Type.AGENT_ERROR:
                    {
                        try
                        {
                            this.ProceedAgentError(connectionId, message);
                        }
                        catch (Exception e)
                        {
                            Logger.Error($"Error in processing AGENT_ERROR message: {e.ToString()}");
                        }
                        break;
                    }
                default:
                    Logger.ErrorFormat("Received Unknown Message Type - [{0}]", message.type);
                    break;

            }
        }

        /// <summary>
        /// The agent ID falls back to "unknown" when no session is mapped to this connection. Codes
        /// other than the two handled ones throw, and the caller's AGENT_ERROR catch logs that.
        /// </summary>
        private void ProceedAgentError(string connectionId, AgentCompositeMessage receivedMessage)
        {
            var agentError = receivedMessage.agent_error.error_code;
            var agent = OtiUSessionEngine.GetInfoBySignalRID(connectionId);
            var agentId = (agent == null) ? "unknown" : agent.AgentId;

            Logger.DebugFormat("Agent {0} report error: {1}", agentId, agentError);
            switch (agentError)
            {
                case AgentError.DWAgentErrorCode.DWAGENT_UNKNOWN_ERROR:
                    Logger.ErrorFormat("Agent {0} report unknown error.", agentId);
                    break;
                case AgentError.DWAgentErrorCode.DWAGENT_INSESSION_ERROR:
                    Logger.WarnFormat("Agent {0} report it is in session.", agentId);
                    // Records InSession in the OtiUSynchronizer singleton as the result for the
                    // token equal to this agent ID.
                    OtiUSynchronizer.Instance.SetResultForToken(agentId, LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType.InSession);
                    break;
                default:
                    Logger.Error("AgentError.DWAgentErrorCode is not handled.");
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ProceedAgentApproval(string connectionId, AgentCompositeMessage receivedMessage)
        {
            // Blocks on .Result until the central server answers. If no session maps this
            // connection, the AgentId lookup throws, and the caller replies with
            // AGENT_APPROVAL_ERROR.
            Logger.DebugFormat("Agent approval ticket is [{0}]", receivedMessage.approval.approval_ticket);

            // Message (ticket) from client received, send it to DW server to ask for approval
            var approvalRequest = LongPoll.SendMessageToCentralServer(new LongPoll.AgentApprovalMessage
            {
                TicketId = receivedMessage.approval.approval_ticket,
                AgentId = OtiUSessionEngine.GetInfoBySignalRID(connectionId).AgentId
            }).Result;

            // The central server's Message is only logged; just IsApproved goes back to the agent.
            Logger.DebugFormat("Agent approval response from CS is [{0}] - [{1}]", approvalRequest.IsApproved, approvalRequest.Message);

            // Send the approval response from DW server back to the client
            var serverCompositeMessage = new ServerCompositeMessage();
            serverCompositeMessage.agent_approval = new SetAgentApproval();
            serverCompositeMessage.agent_approval.is_approved = approvalRequest.IsApproved;
            // The type field selects which sub-message the receiver reads, so it is set to match
            // the populated agent_approval.
            serverCompositeMessage.type = ServerCompositeMessage.Type.SET_APPROVAL;

            byte[] data = ProtobufHelper.Serialize(serverCompositeMessage);

            Send(connectionId, data);
        }

        private void ProceedAgentVersion(string connectionId, AgentCompositeMessage receivedMessage)
        {
            // The agent's version is only logged and not compared; the reply always carries
            // CommonConstants.DoorbellProtocolVersion.
            Logger.DebugFormat("SignalROtiUConnection - Agent protocol version is [{0}]", receivedMessage.version.version);

            // Send the Agent our version.
            ServerCompositeMessage serverCompositeMessage = new ServerCompositeMessage();

            serverCompositeMessage.version = new DoorBellProtoVersion();
            serverCompositeMessage.version.version = CommonConstants.DoorbellProtocolVersion;

            serverCompositeMessage.type = ServerCompositeMessage.Type.VERSION;

            byte[] data = ProtobufHelper.Serialize(serverCompositeMessage);

            Send(connectionId, data);
        }

        private void ProceedAgentIdentification(IRequest request, string connectionId, AgentCompositeMessage receivedMessage)
        {
            var computerName = receivedMessage.agent_ident.computer_name;
            Logger.DebugFormat("SignalROtiUConnection - Agent computer name is [{0}]", computerName);

            // Agent is connecting using which agent ID, new one or one received earlier from poll loop.
            var agentId = request.QueryString[AgentIdQueryStringKey];
            // An empty or whitespace ID means a new agent: the engine creates an ID and it is
            // pushed to the client in a SET_ID frame.
            if (String.IsNullOrWhiteSpace(agentId))
            {
                // Agent is connecting for first time. Creating new ID and notifying agent that new ID is created.
                agentId = OtiUSessionEngine.CreateNewAgent(computerName);
                Logger.DebugFormat("SignalROtiUConnection - New Agent Id - [{0}]", agentId);
                // Send the set_agent_id message
                ServerCompositeMessage serverCompositeMessage = new ServerCompositeMessage();
                serverCompositeMessage.new_agent_id = new SetAgentID();
                serverCompositeMessage.new_agent_id.agent_id = agentId;
                serverCompositeMessage.type = ServerCompositeMessage.Type.SET_ID;
                byte[] data = ProtobufHelper.Serialize(serverCompositeMessage);
                Send(connectionId, data);
            }
            else
            {
                // Agent is reconnecting.
                var context = request.Environment[typeof(HttpListenerContext).FullName] as HttpListenerContext;
                var clientCertificate = context.Request.GetClientCertificate();

                // Send to central server info about agent connected
                Logger.DebugFormat("SignalROtiUConnection - Sending online message to CS for agent - [ID={0}]", agentId);
                // For a returning agent, ConnectedWithUniqueCertificate is true when its
                // thumbprint differs from the engine's install-time thumbprint; the send's result
                // is not waited for.
                LongPoll.SendMessageToCentralServer(new LongPoll.AgentOnlineProxyMessage
                {
                    AgentId = agentId,
                    ComputerName = computerName,
                    ConnectedWithUniqueCertificate = clientCertificate.Thumbprint != OtiUSessionEngine.InstallTimeCertificateThumbprint
                });
            }

            // Stored so Send(byte[]) can reach this connection once the session holds this
            // instance; it stays null until identification.
            ConnectionId = connectionId;
            var session = OtiUSessionEngine.RegisterSession(agentId);
            // This link is what OnDisconnected later clears and what the at-cap reconnect check
            // tests for non-null.
            session.SignalROtiUConnectionInfo = this;
        }

        private void SendServerErrorToClient(string connectionId, ServerError.TelnoNiaErrorCode errorCode)
        {
            ServerCompositeMessage serverCompositeMessage = new ServerCompositeMessage();
            serverCompositeMessage.server_error = new ServerError();
            serverCompositeMessage.server_error.error_code = errorCode;

            serverCompositeMessage.type = ServerCompositeMessage.Type.SERVER_ERROR;

            byte[] data = ProtobufHelper.Serialize(serverCompositeMessage);

            Send(connectionId, data);
        }

        /// <summary>
        /// Used only in log text: any failure, such as a missing key or a null value, yields
        /// "unknown".
        /// </summary>
        private string GetAgentIP(IRequest request)
        {
            try
            {
                return request.Environment["server.RemoteIpAddress"].ToString();
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Static, so every instance shares it; all writes hold locker, and its Count drives both
        /// cap checks.
        /// </summary>
        private static HashSet<string> activeConnectionsIds = new HashSet<string>();
        private static Object locker = new Object();
        public string ConnectionId { get; set; }
        /// <summary>
        /// Targets the ConnectionId stored during identification.
        /// </summary>
        public void Send(byte[] data)
        {
            this.Send(ConnectionId, data);
        }

        public void Send(string connectionId, byte[] data)
        {
            // The task returned by Connection.Send is discarded, so callers don't wait for
            // delivery.
            Connection.Send(connectionId, data);
        }
    }
}
