// Stand-in for part of BrideTra's native half (not in the source tree): the protocol engines.
// THE WIRE PROTOCOL HERE IS A PLAIN STAND-IN, NOT THE PRODUCT'S. The gateway's real client and agent
// protocols (the MRC and gateway messages) are not in the source tree. This engine speaks one
// CRLF-ended UTF-8 line per message, fields separated by tabs, and carries only the calls the gateway
// library makes into IExecutive:
//   client: AUTH <login> <password>   gateway: SESSION <session id>  or  AUTHFAILED <reason> (then closes)
//   client: KEEPALIVE                 gateway: OK
//   client: HOSTLIST [<folder id>]    gateway: HOSTLIST <base64 of the UTF-16 host list>  or  SESSIONFAILED <code> <message>
//   client: CLOSE                     gateway: OK (then closes)
//   anything else                     gateway: ERROR <text>
// Relaying a session to its target agent (AgentToClientProtocolEngine) is left out: nothing in the
// tree shows that protocol.
using System;
using System.Text;
using GatewayMessages;
using MrcMessages;
using TelneLor.Server.RoleMobileGateway.Common;

namespace BrideTra
{
    /// <summary>
    /// Serves one mobile client connection: signs the client in through IExecutive, keeps its
    /// session with the session manager and answers its requests, until the client closes, the
    /// connection ends or the session is closed from the gateway's side.
    /// </summary>
    public unsafe struct ClientToAgentProtocolEngine
    {
        internal const string AuthRequest = "AUTH";
        internal const string KeepAliveRequest = "KEEPALIVE";
        internal const string HostListRequest = "HOSTLIST";
        internal const string CloseRequest = "CLOSE";
        internal const string SessionReply = "SESSION";
        internal const string AuthFailedReply = "AUTHFAILED";
        internal const string SessionFailedReply = "SESSIONFAILED";
        internal const string HostListReply = "HOSTLIST";
        internal const string OkReply = "OK";
        internal const string ErrorReply = "ERROR";

        private const char FieldSeparator = '\t';

        private CkSocket* m_pClientSocket;

        internal static ClientToAgentProtocolEngine* Create(CkSocket* clientSocket)
        {
            var engine = (ClientToAgentProtocolEngine*)Module1.@new((uint)sizeof(ClientToAgentProtocolEngine));
            if (engine != null)
            {
                engine->m_pClientSocket = clientSocket;
            }
            return engine;
        }

        internal static void Destroy(ClientToAgentProtocolEngine* engine)
        {
            Module1.delete(engine);
        }

        /// <summary>
        /// Runs the client's conversation to its end. The session it opens is left in
        /// taskInfo.Session for the caller to close.
        /// </summary>
        internal bool ProcessMessages(TaskInfo taskInfo, IExecutive executive)
        {
            ManagedSocketWrapper clientSocket = taskInfo.ClientSocketWrapper;
            string line;
            while ((line = m_pClientSocket->ReceiveToCRLF()) != null)
            {
                string[] fields = line.TrimEnd('\r', '\n').Split(FieldSeparator);
                string request = fields[0];
                SessionInfo session = taskInfo.Session;

                if (session == null)
                {
                    if (request != AuthRequest)
                    {
                        Send(taskInfo, FormatLine(ErrorReply, "Sign in first."));
                        continue;
                    }

                    string loginName = Field(fields, 1);
                    string returnMessage = string.Empty;
                    if (!executive.AuthenticateUser(loginName, Field(fields, 2), ref returnMessage))
                    {
                        Module1.LogInfo(string.Format("Sign-in of [{0}] from {1} refused.", loginName, clientSocket.RemoteIpAddress));
                        _AUTH_INFO_FAILED failed = new _AUTH_INFO_FAILED();
                        failed.SetReason(returnMessage);
                        clientSocket.SendAuthInfoFailed(&failed);
                        return true;
                    }

                    // Closing the session from the gateway's side (console, idle clean-up, shutdown)
                    // closes the client's connection.
                    session = new SessionInfo(Guid.NewGuid(), loginName, cancelledSession => clientSocket.CloseClientSocket());
                    session.ClientIPAddress = clientSocket.RemoteIpAddress;
                    executive.AddSession(session);
                    taskInfo.Session = session;
                    Module1.LogInfo(string.Format("Session {0} of [{1}] from {2} opened.", session.ID, loginName, session.ClientIPAddress));
                    Send(taskInfo, FormatLine(SessionReply, session.ID.ToString()));
                    continue;
                }

                switch (request)
                {
                    case KeepAliveRequest:
                        executive.SessionKeepAlive(session.ID);
                        Send(taskInfo, FormatLine(OkReply));
                        break;

                    case HostListRequest:
                        Guid hostListId;
                        if (!Guid.TryParse(Field(fields, 1), out hostListId))
                        {
                            hostListId = Guid.Empty;
                        }

                        string errorMessage = string.Empty;
                        HostListErrorCodes errorCode = HostListErrorCodes.Success;
                        byte[] hostList = executive.GetHostList(hostListId, ref errorMessage, ref errorCode);
                        if (hostList == null)
                        {
                            _MSG_GW_SESSION_FAILED failed = new _MSG_GW_SESSION_FAILED();
                            failed.ErrorCode = (int)errorCode;
                            failed.SetMessage(errorMessage);
                            clientSocket.SendSessionFailed(&failed);
                        }
                        else
                        {
                            Send(taskInfo, FormatLine(HostListReply, Convert.ToBase64String(hostList)));
                        }
                        break;

                    case CloseRequest:
                        executive.CloseSession(session.ID);
                        Send(taskInfo, FormatLine(OkReply));
                        return true;

                    default:
                        Send(taskInfo, FormatLine(ErrorReply, "Unknown request."));
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends a line to the client and counts its bytes in the session's counters.
        /// </summary>
        private bool Send(TaskInfo taskInfo, string line)
        {
            if (!m_pClientSocket->SendString(line))
            {
                return false;
            }

            SessionInfo session = taskInfo.Session;
            if (session != null)
            {
                GatewayPerfMonInstance counters = GatewayPerfMonCounters.Instance.GetSessionInstance(session.ID);
                if (counters != null)
                {
                    counters.IncrementBy(GatewayPerfMonInstance.CounterNames.BytesToClient, Encoding.UTF8.GetByteCount(line));
                }
            }
            return true;
        }

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : string.Empty;
        }

        /// <summary>
        /// One message line; a tab, CR or LF inside a field becomes a space.
        /// </summary>
        internal static string FormatLine(string message, params string[] fields)
        {
            var line = new StringBuilder(message);
            foreach (string field in fields)
            {
                line.Append(FieldSeparator);
                line.Append((field ?? string.Empty).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '));
            }
            line.Append("\r\n");
            return line.ToString();
        }
    }

    /// <summary>
    /// The engine that relays a session's agent to its client. Its protocol is not in the source
    /// tree, so nothing here makes one; AgentToClientProtocolEngineWrapper only holds a pointer.
    /// </summary>
    public struct AgentToClientProtocolEngine
    {
    }
}
