// Stand-in for SignalR 2's PersistentConnection: written from this product's callers (ProcessRequest,
// AuthorizeRequest, OnConnected, OnReconnected, OnReceived, OnReceivedBinary, OnDisconnected, Connection,
// JsonSerializer); not the library's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hosting;
using Microsoft.AspNet.SignalR.Json;
using Microsoft.AspNet.SignalR.Transports;
using Newtonsoft.Json;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// Base class of a persistent connection endpoint; a new instance handles each request. It speaks
    /// SignalR 2's HTTP protocol below its path: negotiate, connect, reconnect, start, send, poll, ping
    /// and abort, with the serverSentEvents and longPolling transports (no WebSockets: the platform's
    /// HttpListener offers none). Text sent by a client (the "data" form field of send) reaches
    /// OnReceived; a send whose body is application/octet-stream reaches OnReceivedBinary with the raw
    /// bytes. Values sent to clients travel as JSON.
    /// </summary>
    public abstract class PersistentConnection
    {
        private const string ServerSentEventsTransport = "serverSentEvents";
        private const string LongPollingTransport = "longPolling";
        private const string BinaryContentType = "application/octet-stream";

        private ConnectionEndpoint _endpoint;

        /// <summary>
        /// Sends to the clients of this endpoint.
        /// </summary>
        protected IConnection Connection { get; private set; }

        protected JsonSerializer JsonSerializer { get; private set; }

        internal void Initialize(ConnectionEndpoint endpoint)
        {
            _endpoint = endpoint;
            Connection = endpoint;
            JsonSerializer = endpoint.Serializer;
        }

        /// <summary>
        /// Handles one request to the endpoint; the returned task ends when the answer is complete.
        /// </summary>
        public virtual Task ProcessRequest(HostContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var request = context.Request as ServerRequest;
            if (request == null || _endpoint == null)
            {
                throw new InvalidOperationException("The connection was not set up by MapSignalR.");
            }

            IResponse response = context.Response;
            if (!AuthorizeRequest(request))
            {
                response.StatusCode = (int)HttpStatusCode.Forbidden;
                return response.End("Forbidden");
            }

            string operation = GetOperation(request);
            if (operation == "negotiate")
            {
                return ProcessNegotiate(request, response);
            }

            if (operation == "ping")
            {
                response.ContentType = JsonUtility.JsonMimeType;
                return response.End("{\"Response\":\"pong\"}");
            }

            string connectionId = GetConnectionId(request);
            if (connectionId == null)
            {
                return BadRequest(response, "Protocol error: Missing connection token.");
            }

            string transport = request.QueryString["transport"];
            // Only serverSentEvents and longPolling get past this check, and any other transport
            // gets 400; SignalR 2 itself also serves webSockets and foreverFrame.
            if (transport != ServerSentEventsTransport && transport != LongPollingTransport)
            {
                return BadRequest(response, "Protocol error: Unknown transport.");
            }

            switch (operation)
            {
                case "connect":
                    return ProcessConnect(request, response, connectionId, transport);
                case "reconnect":
                case "poll":
                    return ProcessReconnectOrPoll(request, response, connectionId, transport, operation == "reconnect");
                case "start":
                    response.ContentType = JsonUtility.JsonMimeType;
                    return response.End("{\"Response\":\"started\"}");
                case "send":
                    return ProcessSend(request, response, connectionId);
                case "abort":
                    return ProcessAbort(request, response, connectionId);
                default:
                    return BadRequest(response, "Protocol error: Unknown transport.");
            }
        }

        /// <summary>
        /// Decides whether the request may reach the connection; a refused request gets 403.
        /// </summary>
        protected virtual bool AuthorizeRequest(IRequest request)
        {
            return true;
        }

        protected virtual Task OnConnected(IRequest request, string connectionId)
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnReconnected(IRequest request, string connectionId)
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnReceived(IRequest request, string connectionId, string data)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// SignalR 2's PersistentConnection has no binary receive; in this stub a send whose
        /// content type starts with application/octet-stream comes here with the raw body instead
        /// of reaching OnReceived.
        /// </summary>
        protected virtual Task OnReceivedBinary(IRequest request, string connectionId, byte[] data)
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnDisconnected(IRequest request, string connectionId)
        {
            return Task.FromResult(0);
        }

        private string GetOperation(ServerRequest request)
        {
            string path = request.Url.AbsolutePath;
            string rest = path.Length > _endpoint.BasePath.Length ? path.Substring(_endpoint.BasePath.Length) : string.Empty;
            return rest.Trim('/');
        }

        private static string GetConnectionId(ServerRequest request)
        {
            // The token is read as the connection id up to its first colon, with no unprotecting
            // and no user check; SignalR 2 issues a protected token and validates it before use.
            string token = request.QueryString["connectionToken"];
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            int separator = token.IndexOf(':');
            string connectionId = separator < 0 ? token : token.Substring(0, separator);
            return connectionId.Length == 0 ? null : connectionId;
        }

        private static Task BadRequest(IResponse response, string message)
        {
            response.StatusCode = (int)HttpStatusCode.BadRequest;
            return response.End(message);
        }

        private Task ProcessNegotiate(ServerRequest request, IResponse response)
        {
            string connectionId = Guid.NewGuid().ToString("D");
            string protocol = request.QueryString["clientProtocol"];
            Version version;
            if (string.IsNullOrEmpty(protocol) || !Version.TryParse(protocol, out version))
            {
                protocol = "1.5";
            }

            // TryWebSockets is fixed at false here, whereas SignalR 2 sets it from whether the
            // host supports WebSockets.
            var negotiation = new Dictionary<string, object>
            {
                { "Url", _endpoint.BasePath },
                { "ConnectionToken", connectionId + ":" },
                { "ConnectionId", connectionId },
                { "KeepAliveTimeout", DefaultConfigurationManager.KeepAlive.TotalSeconds * 2 },
                { "DisconnectTimeout", DefaultConfigurationManager.DisconnectTimeout.TotalSeconds },
                { "ConnectionTimeout", DefaultConfigurationManager.ConnectionTimeout.TotalSeconds },
                { "TryWebSockets", false },
                { "ProtocolVersion", protocol },
                { "TransportConnectTimeout", GlobalHost.Configuration.TransportConnectTimeout.TotalSeconds },
                { "LongPollDelay", 0.0 },
            };

            response.ContentType = JsonUtility.JsonMimeType;
            return response.End(JsonSerializer.Stringify(negotiation));
        }

        private Task ProcessConnect(ServerRequest request, IResponse response, string connectionId, string transport)
        {
            bool isNew;
            ConnectionState state = _endpoint.GetOrAdd(connectionId, out isNew);
            state.LastRequest = request;
            int transportId = state.AttachTransport();
            string initialization = "{\"C\":\"" + state.Cursor + "\",\"S\":1,\"M\":[]}";

            if (transport == LongPollingTransport)
            {
                response.ContentType = JsonUtility.JsonMimeType;
                Task answer = response.End(initialization);
                state.DetachTransport(transportId);
                ScheduleDisconnect(state, transportId);
                RaiseConnected(state, request, isNew ? (Func<IRequest, string, Task>)OnConnected : OnReconnected);
                return answer;
            }

            response.ContentType = "text/event-stream";
            WriteEvent(response, "initialized");
            WriteEvent(response, initialization);
            response.Flush();
            RaiseConnected(state, request, isNew ? (Func<IRequest, string, Task>)OnConnected : OnReconnected);
            return Task.Factory.StartNew(() => Stream(state, transportId, response), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private Task ProcessReconnectOrPoll(ServerRequest request, IResponse response, string connectionId, string transport, bool reconnect)
        {
            bool isNew;
            ConnectionState state = _endpoint.GetOrAdd(connectionId, out isNew);
            state.LastRequest = request;
            int transportId = state.AttachTransport();
            if (reconnect || isNew)
            {
                RaiseConnected(state, request, OnReconnected);
            }

            if (transport == LongPollingTransport)
            {
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string cursor;
                        IList<string> messages = state.Take(transportId, DefaultConfigurationManager.ConnectionTimeout, response.CancellationToken, out cursor);
                        response.ContentType = JsonUtility.JsonMimeType;
                        response.End(FormatMessages(cursor, messages));
                    }
                    finally
                    {
                        state.DetachTransport(transportId);
                        ScheduleDisconnect(state, transportId);
                    }
                }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }

            response.ContentType = "text/event-stream";
            WriteEvent(response, "initialized");
            response.Flush();
            return Task.Factory.StartNew(() => Stream(state, transportId, response), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private Task ProcessSend(ServerRequest request, IResponse response, string connectionId)
        {
            ConnectionState state = _endpoint.Find(connectionId);
            if (state == null)
            {
                return BadRequest(response, "Protocol error: Unknown connection.");
            }
            state.LastRequest = request;

            Task received;
            if (request.ContentType.StartsWith(BinaryContentType, StringComparison.OrdinalIgnoreCase))
            {
                received = OnReceivedBinary(request, connectionId, request.ReadBody());
            }
            else
            {
                received = OnReceived(request, connectionId, request.ReadForm()["data"]);
            }

            return (received ?? Task.FromResult(0)).ContinueWith(t => response.End(string.Empty), TaskContinuationOptions.ExecuteSynchronously);
        }

        private Task ProcessAbort(ServerRequest request, IResponse response, string connectionId)
        {
            ConnectionState state = _endpoint.Find(connectionId);
            if (state != null && _endpoint.Remove(state))
            {
                Task disconnected = OnDisconnected(request, connectionId) ?? Task.FromResult(0);
                return disconnected.ContinueWith(t => response.End(string.Empty), TaskContinuationOptions.ExecuteSynchronously);
            }
            return response.End(string.Empty);
        }

        /// <summary>
        /// Runs the connect callback beside the transport, so a callback that waits does not hold up
        /// the messages it sends. A failing OnConnected ends the connection.
        /// </summary>
        private void RaiseConnected(ConnectionState state, IRequest request, Func<IRequest, string, Task> callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Task task = callback(request, state.ConnectionId);
                    if (task != null)
                    {
                        task.Wait();
                    }
                }
                catch (Exception)
                {
                    _endpoint.Remove(state);
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Writes the connection's messages as server-sent events until the transport is superseded,
        /// the connection ends or the client goes away; a keep-alive goes out when nothing was sent
        /// for a while.
        /// </summary>
        private void Stream(ConnectionState state, int transportId, IResponse response)
        {
            try
            {
                while (!response.CancellationToken.IsCancellationRequested)
                {
                    string cursor;
                    IList<string> messages = state.Take(transportId, DefaultConfigurationManager.KeepAlive, response.CancellationToken, out cursor);
                    if (messages.Count > 0)
                    {
                        WriteEvent(response, FormatMessages(cursor, messages));
                    }
                    else if (state.IsSuperseded(transportId))
                    {
                        break;
                    }
                    else
                    {
                        WriteEvent(response, "{}");
                    }
                    response.Flush();
                }
            }
            catch (Exception)
            {
                // The client has gone away; the connection waits for a new transport.
            }
            finally
            {
                state.DetachTransport(transportId);
                ScheduleDisconnect(state, transportId);
            }
        }

        /// <summary>
        /// Ends the connection (OnDisconnected) when no transport has come back within the disconnect timeout.
        /// </summary>
        private void ScheduleDisconnect(ConnectionState state, int transportId)
        {
            if (state.IsRemoved)
            {
                return;
            }

            Task.Delay(DefaultConfigurationManager.DisconnectTimeout).ContinueWith(t =>
            {
                if (state.IsIdleSince(transportId) && _endpoint.Remove(state))
                {
                    try
                    {
                        Task disconnected = OnDisconnected(state.LastRequest, state.ConnectionId);
                        if (disconnected != null)
                        {
                            disconnected.Wait();
                        }
                    }
                    catch (Exception)
                    {
                        // A failing handler does not stop the server.
                    }
                }
            });
        }

        private static string FormatMessages(string cursor, IList<string> messages)
        {
            return "{\"C\":\"" + cursor + "\",\"M\":[" + string.Join(",", messages) + "]}";
        }

        private static void WriteEvent(IResponse response, string data)
        {
            response.Write(new ArraySegment<byte>(Encoding.UTF8.GetBytes("data: " + data + "\n\n")));
        }
    }
}
