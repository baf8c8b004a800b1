/*
 * Links a SignalR persistent connection from an agent client to a session held by the static
 * session engine, and carries traffic between that client and the session's TCP-side connection.
 * Pingback requests, recognised by a query key, get a JSON status reply and never reach SignalR's
 * own request handling. On connect, the handler releases the token waiting for the session id and
 * polls the session until it leaves SessionCreated or 30 seconds pass. It then attaches this
 * instance to the session and, if the TCP side is connected, marks the session live and schedules
 * periodic timestamp pings. Incoming text is either a timestamp reply, whose round-trip difference
 * is queued for the next ping, or payload forwarded to the TCP side; binary data is forwarded the
 * same way, and Receive and Send let the session push data back to the client.
 */
using Owin;
using System;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hosting;
using Microsoft.AspNet.SignalR.Json;
using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;
using TelneLor.Server.Common.Actions;
using TelneLor.Server.Interfaces;
using static TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common;
using TelneLor.Server.RoleOTIProxy.Common.Pingback;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using TelneLor.Server.Common.ServiceProvider;

namespace TelneLor.Server.RoleOTIProxy.SignalRServer.Server
{
    public class SignalRConnection : PersistentConnection, ISignalRConnectionInfo
    {
        #region Fields
        /// <summary>
        /// Every handler reads this query value to find the session; when it is absent, the connect
        /// path sends the no-session command.
        /// </summary>
        private static readonly string SessionIdQueryStringKey = "sessionId";
        /// <summary>
        /// Plain-text command that Shutdown sends to tell the client to close.
        /// </summary>
        private static readonly string SignalRConnectionShutdownCommand = "exit";
        /// <summary>
        /// Sent when the session id is missing, the session cannot be found, or the session
        /// disappears while the connect handler is waiting.
        /// </summary>
        private static readonly string SignalRNoSessionCommand = "nosession";
        /// <summary>
        /// Sent when the session is already LiveSession once the wait ends; this connection is then
        /// not attached.
        /// </summary>
        private static readonly string SignalRSessionInUseCommand = "sessioninuse";
        /// <summary>
        /// Upper bound on the wait loop in ProcessMrcAgentConnectionRequest; with the 100 ms period
        /// below this is about 300 polls.
        /// </summary>
        private static readonly TimeSpan MrcConnectTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan AgentSessionRefreshPeriod = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// Guards the check-and-set of _isConnected in ConnectWithTcpServer.
        /// </summary>
        private readonly object _syncLock = new object();
        /// <summary>
        /// Becomes true only when ConnectWithTcpServer moves the session to LiveSession; the
        /// connect handler reads it right afterwards to decide whether to shut the session down.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Stays empty until the connect handler attaches this instance; Shutdown, Receive and Send
        /// all address this id.
        /// </summary>
        private string _connectionId = string.Empty;
        /// <summary>
        /// Round-trip differences in ticks from timestamp replies; each ping dequeues at most one,
        /// so several replies between pings are reported one per ping.
        /// </summary>
        private ConcurrentQueue<long> _lastTickDifferences = new ConcurrentQueue<long>();
        /// <summary>
        /// Matches text starting with "timestamp|", a run of digits captured as ticks, "|" and more
        /// digits; because \d* also accepts an empty run, a match can still fail to parse.
        /// </summary>
        private static Regex _performanceMessageRegex = new Regex(@"^timestamp\|(?<ticks>\d*)\|\d*", RegexOptions.Compiled);

        #endregion Fields

        #region Properties
        /// <summary>
        /// Connection ID
        /// </summary>
        public string ConnectionId
        {
            get { return _connectionId; }
            set { _connectionId = value; }
        }

        /// <summary>
        /// Static and shared by all connections; handlers use it without a null check, so it must
        /// be assigned before any request arrives.
        /// </summary>
        public static ISessionEngine SessionEngine { get; set; }

        public static ISWLogger Logger { get; set; }

        #endregion Properties

        #region Overriden Methods

        /// <summary>
        /// PersistentConnection
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task ProcessRequest(Microsoft.AspNet.SignalR.Hosting.HostContext context)
        {
            // The check runs before base processing, so pingback requests never enter the SignalR
            // transport pipeline.
            if (IsPingbackRequest(context.Request))
            {
                return ProcessPingbackRequest(context);
            }

            return base.ProcessRequest(context);
        }

        private bool IsPingbackRequest(IRequest request)
        {
            // Only the presence of the token key matters; its value is not examined.
            return request != null
                && request.QueryString != null
                && request.QueryString[PingbackConstants.PingBackTokenQueryKey] != null;
        }

        private Task ProcessPingbackRequest(Microsoft.AspNet.SignalR.Hosting.HostContext context)
        {
            Logger.DebugFormat("SignalRConnection - Processing pingback request.");

            // Stays Unknown when the request is null, and that status is still serialized and
            // returned.
            var responseMessage = new PingbackResponseMessage();
            var oRequest = context.Request;
            var oResponse = context.Response;

            if (oRequest != null)
            {
                var sessionId = oRequest.QueryString[SessionIdQueryStringKey];

                // Without a session id, the pingback only confirms that the server answers, so it
                // returns Ok; with one, the result depends on whether the engine knows that
                // session.
                if (!String.IsNullOrEmpty(sessionId))
                {
                    var session = SessionEngine.GetSessionConnectionInfo(sessionId);

                    responseMessage.StatusCode = session != null ? PingbackStatusCode.Ok : PingbackStatusCode.SessionNotExists;
                }
                else
                {
                    responseMessage.StatusCode = PingbackStatusCode.Ok;
                }
            }

            // The response body is the serialized message with the JSON content type, and End
            // writes it and completes the request.
            var jsonResult = JsonSerializer.Stringify(responseMessage);
            oResponse.ContentType = Microsoft.AspNet.SignalR.Json.JsonUtility.JsonMimeType;

            return oResponse.End(jsonResult);
        }

        /// <summary>
        /// PersistentConnection
        /// On Connected
        /// </summary>
        /// <param name="request"></param>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        protected override System.Threading.Tasks.Task OnConnected(Microsoft.AspNet.SignalR.IRequest request, String connectionId)
        {
            var sessionId = request.QueryString[SessionIdQueryStringKey];
            Logger.InfoFormat("SignalRConnection - Client connected connectionId - {0}, sessionId - {1}.", connectionId, sessionId);
            // Failures are logged and swallowed so that base.OnConnected still runs and SignalR
            // registers the connection.
            try
            {
                ProcessMrcAgentConnectionRequest(connectionId, sessionId);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("SignalRConnection - Exception caught during incoming connection. Session id: {0}, Connection id: {1}, Exception message: {2}, Stack trace: {3}.", sessionId, connectionId, ex.Message, ex.StackTrace);
            }

            return base.OnConnected(request, connectionId);
        }

        /// <summary>
        /// Ends in one of four ways: no-session command, session-in-use command, session shut down
        /// because the TCP side never connected, or this instance attached to a live session.
        /// </summary>
        private void ProcessMrcAgentConnectionRequest(String connectionId, String sessionId)
        {
            if (!String.IsNullOrEmpty(sessionId))
            {
                var session = SessionEngine.GetSessionConnectionInfo(sessionId);
                if (session != null)
                {
                    // Unblock the blocked /SendUnattendedLinkToAgent POST request.
                    // With result of SendUnattendedLinkToAgentServerMessage.ResultType.SessionKeyWasUsed
                    // MRC is expected to connect after that and the session state should become connected
                    OtiUSynchronizer.Instance.SetResultForToken(sessionId, 
                                                                SendUnattendedLinkToAgentServerMessage.ResultType.Connected);

                    // Waiting till MRC is online
                    DateTime stamp = DateTime.Now;
                    Logger.DebugFormat("Entering into waiting loop for MRC connect for session {0}.", sessionId);
                    // The session is fetched again on every pass so state changes made elsewhere
                    // are seen; the loop blocks the thread handling OnConnected for up to the
                    // timeout.
                    while (session.Session.SessionState == OtiSessionState.SessionCreated && (DateTime.Now - stamp) < MrcConnectTimeout)
                    {
                        session = SessionEngine.GetSessionConnectionInfo(sessionId);

                        if (session == null)
                        {
                            // The session vanished during the wait, so the client is told there is
                            // no session and nothing is attached.
                            Connection.Send(connectionId, SignalRNoSessionCommand);
                            Logger.WarnFormat("SignalRConnection - Session expired during waiting for MRC. Session id: {0}. Connection id: {1}",
                                sessionId, connectionId);
                            return;
                        }

                        System.Threading.Thread.Sleep(AgentSessionRefreshPeriod);
                    }

                    Logger.DebugFormat("Exiting from waiting loop for MRC connect for session {0}.", sessionId);
                    // LiveSession here means the session is already in use; the session is left
                    // open.
                    if(session.Session.SessionState == OtiSessionState.LiveSession)
                    {
                        Connection.Send(connectionId, SignalRSessionInUseCommand);

                        // DO NOT close the session here, MRC will do that
                        return;
                    }

                    // It is safe to assign the SignalR connection and proceed to TCP stage
                    _connectionId = connectionId;
                    // From here on, this instance is the session's SignalR endpoint, which
                    // IsOtherConnection and OnDisconnected compare incoming connection ids
                    // against.
                    session.SignalRConnectionInfo = this;

                    // Reached both when the state changed and when the timeout expired;
                    // ConnectWithTcpServer goes live only if the TCP side reports connected.
                    ConnectWithTcpServer(session, sessionId);

                    // The session stays attached but not live, so it is shut down rather than left
                    // half-connected.
                    if (!_isConnected)
                    {
                        Logger.WarnFormat("SignalRConnection - MRC console has not connected. Session id: {0}. Connection id: {1}",
                            sessionId, connectionId);

                            session.Shutdown(Logger);
                        return;
                    }
                }
                else
                {
                    Connection.Send(connectionId, SignalRNoSessionCommand);

                    Logger.WarnFormat("SignalRConnection - Session engine cannot find session id. Session id: {0}. Connection id: {1}",
                        sessionId, connectionId);
                    return;
                }
            }
            else
            {
                Connection.Send(connectionId, SignalRNoSessionCommand);

                Logger.WarnFormat("SignalRConnection - Session id is not supplied."
                    + "Connection id: {0}", connectionId);
            }
        }

        /// <summary>
        /// The session is restarted only when the disconnecting id matches the one attached to the
        /// session, so a stale connection dropping does not disturb a newer one.
        /// </summary>
        protected override Task OnDisconnected(IRequest request, string connectionId)
        {
            var sessionId = request.QueryString[SessionIdQueryStringKey];

            Logger.InfoFormat("SignalRConnection - Client disconnected. ConnectionId - {0}, sessionId - {1}.", connectionId, sessionId);

            if (!string.IsNullOrEmpty(sessionId))
            {
                try
                {
                    ISessionConnectionInfo session = SessionEngine.GetSessionConnectionInfo(sessionId);
                    if (session != null && session.SignalRConnectionInfo != null && connectionId.Equals(session.SignalRConnectionInfo.ConnectionId))
                    {
                        Logger.InfoFormat("SignalRConnection - Restarting session. ConnectionId - {0}, sessionId - {1}.", connectionId, sessionId);
                        OtiSession.RestartSession(sessionId);
                    }
                    else
                    {
                        Logger.InfoFormat("SignalRConnection - Connection does not match the existing session connection. ConnectionId - {0}, sessionId - {1}.", connectionId, sessionId);
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("SignalRConnection - Exception caught during disconnection. Session id: {0}, Connection id: {1}, Exception message: {2}, Stack trace: {3}.",
                        sessionId, connectionId, ex.Message, ex.StackTrace);
                }
            }

            return base.OnDisconnected(request, connectionId);
        }

        /// <summary>
        /// Text is split into timestamp replies, which are measured and consumed, and payload,
        /// which is forwarded and passed to the base handler.
        /// </summary>
        protected override Task OnReceived(IRequest request, string connectionId, string data)
        {
            // Read before parsing, so parsing time is not counted in the difference.
            var timestamp = DateTime.UtcNow.Ticks;
            byte[] bytes = { 0x07, 0x00, 0x08, 0x09, 0x10, 0x7F, 0x80, 0xFF };

            // Example: a reply carrying 1,000,000,000 ticks received at 1,005,000,000 gives
            // 5,000,000 ticks, logged as 0.5 s and queued for the next ping.
            if (TryParseTicksFromMessage(data, out var send))
            {
                var diff = TimeSpan.FromTicks(timestamp - send);
                _lastTickDifferences.Enqueue(diff.Ticks);
                var sessionId = request.QueryString[SessionIdQueryStringKey];
                Logger.InfoFormat("SignalRConnection - Performance check result: sessionId={0} timediff={1} s", sessionId, diff.TotalSeconds);
            }
            else
            {
                // Non-timestamp text goes to the TCP side as UTF-8 bytes under the same rules as
                // binary data.
                OnReceiveNormally(connectionId, Encoding.UTF8.GetBytes(data), request.QueryString[SessionIdQueryStringKey]);
                return base.OnReceived(request, connectionId, data);
            }
            return null;
        }

        /// <summary>
        /// Gives false and ticks 0 when the pattern does not match or the digits are empty or too
        /// large for a long.
        /// </summary>
        private bool TryParseTicksFromMessage(string data, out long ticks)
        {
            bool result = false;
            ticks = 0;
            var m = _performanceMessageRegex.Match(data);
            if (m.Success)
            {
                result = long.TryParse(m.Groups["ticks"].Value, out ticks); 
            }
            return result;
        }

        protected override Task OnReceivedBinary(IRequest request, string connectionId, byte[] data)
        {
            var sessionId = request.QueryString[SessionIdQueryStringKey];

            // Data from a connection other than the one attached to the session is dropped; when
            // the session is null this is false, and the null branch below handles it.
            if (IsOtherConnection(SessionEngine.GetSessionConnectionInfo(sessionId), connectionId))
            {
                Logger.WarnFormat("SignalRConnection - Connection does not match the existing session connection. Data ignored. Session id: {0}. Connection id: {1}",
                    sessionId, connectionId);
                return base.OnReceivedBinary(request, connectionId, data);
            }
            
            // Retrieve session
            var session = SessionEngine.GetSessionConnectionInfo(sessionId);

            try
            {
                if (session != null)
                {
                    if (session.TcpServerConnectionInfo != null)
                    {
                        // Counts the inbound bytes first; the callback then adds the bytes the TCP
                        // side reports handling.
                        session.Session.Traffic += data.Length;
                        
                        session.TcpServerConnectionInfo.Receive(sessionId, data, buffer =>
                        {
                            session.Session.Traffic += buffer.Length;
                        }
                        , Logger);
                    
                        Logger.DebugFormat("SignalRConnection - Data received from connectionId - {0}, sessionId - {1}", connectionId, sessionId);
                    }
                    else
                    {
                        Logger.DebugFormat("SignalRConnection - Data received from connectionId - {0}, sessionId - {1}", connectionId, sessionId);
                        
                        // A session with no TCP side cannot carry data, so it is shut down.
                        session.Shutdown(Logger);
                    }
                }
                else
                {
                    Logger.WarnFormat("SignalRConnection - MRC console has not connected. Session id: {0}. Connection id: {1}",
                        sessionId, connectionId);
                    
                    Connection.Send(connectionId, SignalRNoSessionCommand);
                }
            }
            catch (Exception ex)
            {
                // Any failure while forwarding closes the whole session, not just this message.
                if (session != null)
                {
                    session.Shutdown(Logger);
                }
                
                Logger.ErrorFormat("SignalRConnection - Exception caught during signalR connection binary data receive. Session id: {0}, Exception message: {1}, Stack trace: {2}",
                    sessionId, ex.Message, ex.StackTrace);
            }

            return base.OnReceivedBinary(request, connectionId, data);
        }

        #endregion Overriden Methods

        #region Private Methods

        /// <summary>
        /// Same rules as the binary path, used for text payload after it has been turned into
        /// bytes.
        /// </summary>
        private void OnReceiveNormally(string connectionId, byte[] data, string sessionId)
        {
            // Retrieve session
            var session = SessionEngine.GetSessionConnectionInfo(sessionId);

            if (IsOtherConnection(session, connectionId))
            {
                Logger.WarnFormat("SignalRConnection - Connection does not match the existing session connection. Data ignored. Session id: {0}. Connection id: {1}",
                    sessionId, connectionId);
                return;
            }

            try
            {
                if (session != null)
                {
                    if (session.TcpServerConnectionInfo != null)
                    {
                        session.Session.Traffic += data.Length;
                        session.TcpServerConnectionInfo.Receive(sessionId, data, buffer =>
                        {
                            session.Session.Traffic += buffer.Length;
                        }
                        , Logger);

                        Logger.DebugFormat("SignalRConnection - Data received from connectionId - {0}, sessionId - {1}", connectionId, sessionId);
                    }
                    else
                    {
                        Logger.DebugFormat("SignalRConnection - Data received from connectionId - {0}, sessionId - {1}", connectionId, sessionId);

                        session.Shutdown(Logger);
                    }
                }
                else
                {
                    Logger.WarnFormat("SignalRConnection - MRC console has not connected. Session id: {0}. Connection id: {1}",
                        sessionId, connectionId);

                    Connection.Send(connectionId, SignalRNoSessionCommand);
                }
            }
            catch (Exception ex)
            {
                if (session != null)
                {
                    session.Shutdown(Logger);
                }

                Logger.ErrorFormat("SignalRConnection - Exception caught during signalR connection binary data receive. Session id: {0}, Exception message: {1}, Stack trace: {2}",
                    sessionId, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// True only when the session exists and has no attached connection, or one whose id
        /// differs under an ordinal comparison; a null session gives false so callers can report
        /// that there is no session.
        /// </summary>
        private static bool IsOtherConnection(ISessionConnectionInfo session, string connectionId)
        {
            return session != null
                && (session.SignalRConnectionInfo == null
                    || !string.Equals(session.SignalRConnectionInfo.ConnectionId, connectionId, StringComparison.Ordinal));
        }

        /// <summary>
        /// ConnectWithTcpServer
        /// Connects the agent with MRC Console
        /// </summary>
        private void ConnectWithTcpServer(ISessionConnectionInfo session, string sessionId)
        {
            // The outer test avoids taking the lock once the session is live; the inner test
            // repeats it under the lock so the transition happens at most once per instance.
            if (!_isConnected)
            {
                lock (_syncLock)
                {
                    // If the TCP side is missing or not connected, nothing changes and
                    // _isConnected stays false.
                    if (!_isConnected && session.TcpServerConnectionInfo != null && session.TcpServerConnectionInfo.IsConnected)
                    {
                        // A one-byte buffer is pushed to the TCP side when the session goes live,
                        // and its length is counted as traffic.
                        byte[] bytes = { 0x43 };

                        session.TcpServerConnectionInfo.Receive(sessionId, bytes, buffer =>
                        {
                            session.Session.Traffic += buffer.Length;
                        }
                        , Logger);

                        // The session is stamped, marked live and saved before pings start, so
                        // SendPingToAgent finds it in LiveSession.
                        session.Session.LastModified = DateTime.UtcNow;
                        session.Session.SessionState = OtiSessionState.LiveSession;
                        session.Session.Save();

                        var executor = ServiceProvider.Instance.GetService<IPeriodicActionExecutor>();
                        // The executor repeatedly calls SendPingToAgent under this session id and
                        // uses ContinueSendingPing to decide whether to keep going.
                        executor.AttachAction(sessionId, SendPingToAgent, ContinueSendingPing);

                        // Set last, so a throw in the steps above leaves the flag false and a
                        // later call can try again.
                        _isConnected = true;
                    }
                }
            }
        }

        private void SendPingToAgent(string sessionId)
        {
            try
            {
                var session = SessionEngine.GetSessionConnectionInfo(sessionId);
                if (session != null && session.Session.SessionState == OtiSessionState.LiveSession)
                {
                    long lastPingPongDiff;
                    // When the queue is empty the value stays 0, so the message reads
                    // "timestamp|<now ticks>|0"; the client's reply is what OnReceived parses.
                    _lastTickDifferences.TryDequeue(out lastPingPongDiff);
                    var msg = $"timestamp|{DateTime.UtcNow.Ticks}|{lastPingPongDiff}";
                    // Sent through the session's attached connection, which after a reconnect may
                    // be a different instance from this one.
                    session.SignalRConnectionInfo.Send(msg);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"SignalRConnection - Exception caught during sending ping to agent. Session id: {sessionId}", ex);
            }
        }

        /// <summary>
        /// Pinging stops once the session is gone; a lookup failure also counts as stop because
        /// result stays false.
        /// </summary>
        private bool ContinueSendingPing(string sessionId)
        {
            var result = false;
            try
            {
                var session = SessionEngine.GetSessionConnectionInfo(sessionId);
                result = session != null;
            }
            catch (Exception ex)
            {
                Logger.Error($"SignalRConnection - Exception caught during checking whether to continue sending ping to agent. Session id: {sessionId}", ex);
            }
            return result;
        }

        /// <summary>
        /// Sends the exit command to the attached id; failures are logged, not thrown, so callers
        /// shutting down a session are not interrupted.
        /// </summary>
        public void Shutdown(ISWLogger logger)
        {
            try
            {
                logger.Info(string.Format("SignalRConnection - Closing connection. Connection id: {0}.", _connectionId));
                Connection.Send(_connectionId, SignalRConnectionShutdownCommand);

                logger.Info(string.Format("SignalRConnection - Connection successfully closed. Connection id: {0}.", _connectionId));
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("SignalRConnection - Exception caught during signalR connection shutdown. Connection id: {0}, Exception message: {1}, Stack trace: {2}",
                    _connectionId, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// The session's TCP side calls this to push bytes to the SignalR client; if the send
        /// throws, logTraffic is skipped and the error is logged.
        /// </summary>
        public void Receive(string sessionId, byte[] buffer, Action<byte[]> logTraffic, ISWLogger logger)
        {
            try
            {
                Connection.Send(_connectionId, buffer);
                logTraffic(buffer);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("SignalRConnection - Exception caught during signalR data receive. Session Id: {0}, Exception message: {1}, Stack trace: {2}.",
                    sessionId, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Unlike Receive and Shutdown, this has no exception handling, so a failing send reaches
        /// the caller.
        /// </summary>
        public void Send(string message)
        {
            Connection.Send(ConnectionId, message);
        }

        #endregion Private Methods
    }
}
