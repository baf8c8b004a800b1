// Part of the stand-in for ASP.NET SignalR 2's server: written from this product's callers; not the
// library's code. The connections of one mapped persistent connection and their message queues.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.AspNet.SignalR.Transports
{
    /// <summary>
    /// Every connection of one endpoint (one MapSignalR call); shared by the connection instances
    /// that are created per request.
    /// </summary>
    internal sealed class ConnectionEndpoint : IConnection
    {
        private readonly Dictionary<string, ConnectionState> _connections = new Dictionary<string, ConnectionState>(StringComparer.Ordinal);
        private readonly object _sync = new object();

        public ConnectionEndpoint(string basePath)
        {
            BasePath = basePath;
            Serializer = JsonSerializer.CreateDefault();
        }

        public string BasePath { get; private set; }

        public JsonSerializer Serializer { get; private set; }

        public ConnectionState Find(string connectionId)
        {
            lock (_sync)
            {
                ConnectionState state;
                return _connections.TryGetValue(connectionId, out state) ? state : null;
            }
        }

        /// <summary>
        /// The connection's state, made when it is not known yet; isNew tells which.
        /// </summary>
        public ConnectionState GetOrAdd(string connectionId, out bool isNew)
        {
            lock (_sync)
            {
                ConnectionState state;
                isNew = !_connections.TryGetValue(connectionId, out state);
                if (isNew)
                {
                    state = new ConnectionState(connectionId);
                    _connections.Add(connectionId, state);
                }
                return state;
            }
        }

        public bool Remove(ConnectionState state)
        {
            lock (_sync)
            {
                ConnectionState current;
                if (!_connections.TryGetValue(state.ConnectionId, out current) || current != state)
                {
                    return false;
                }
                _connections.Remove(state.ConnectionId);
            }
            state.MarkRemoved();
            return true;
        }

        public Task Send(string connectionId, object value)
        {
            if (connectionId == null)
            {
                throw new ArgumentNullException("connectionId");
            }

            ConnectionState state = Find(connectionId);
            if (state != null)
            {
                state.Enqueue(Serialize(value));
            }
            return Task.FromResult(0);
        }

        public Task Broadcast(object value, params string[] excludeConnectionIds)
        {
            string json = Serialize(value);
            List<ConnectionState> targets;
            lock (_sync)
            {
                targets = _connections.Values
                    .Where(state => excludeConnectionIds == null || !excludeConnectionIds.Contains(state.ConnectionId))
                    .ToList();
            }

            foreach (ConnectionState state in targets)
            {
                state.Enqueue(json);
            }
            return Task.FromResult(0);
        }

        private string Serialize(object value)
        {
            using (var writer = new System.IO.StringWriter(CultureInfo.InvariantCulture))
            {
                Serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }
    }

    /// <summary>
    /// One client connection: the messages waiting for it and the transport reading them.
    /// </summary>
    internal sealed class ConnectionState
    {
        private readonly Queue<string> _messages = new Queue<string>();
        private long _cursor;
        private int _transportId;
        private int _activeTransportId;
        private bool _removed;

        public ConnectionState(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; private set; }

        /// <summary>The request that last reached the connection; handed to OnDisconnected.</summary>
        public IRequest LastRequest { get; set; }

        public bool IsRemoved
        {
            get { lock (this) { return _removed; } }
        }

        public string Cursor
        {
            get { lock (this) { return _cursor.ToString(CultureInfo.InvariantCulture); } }
        }

        public void Enqueue(string json)
        {
            lock (this)
            {
                if (_removed)
                {
                    return;
                }

                _messages.Enqueue(json);
                int limit = GlobalHost.Configuration.DefaultMessageBufferSize;
                while (limit > 0 && _messages.Count > limit)
                {
                    _messages.Dequeue();
                }
                Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// Makes a new transport the one that reads the connection; an older one stops at its next wait.
        /// </summary>
        public int AttachTransport()
        {
            lock (this)
            {
                _transportId++;
                _activeTransportId = _transportId;
                Monitor.PulseAll(this);
                return _transportId;
            }
        }

        public void DetachTransport(int transportId)
        {
            lock (this)
            {
                if (_activeTransportId == transportId)
                {
                    _activeTransportId = 0;
                }
            }
        }

        /// <summary>
        /// True when the transport is no longer the connection's latest one, or the connection is gone.
        /// </summary>
        public bool IsSuperseded(int transportId)
        {
            lock (this)
            {
                return _removed || _transportId != transportId;
            }
        }

        /// <summary>
        /// True when no transport has attached since transportId and none is reading now.
        /// </summary>
        public bool IsIdleSince(int transportId)
        {
            lock (this)
            {
                return !_removed && _transportId == transportId && _activeTransportId == 0;
            }
        }

        /// <summary>
        /// Waits until messages are queued, the transport is superseded or the timeout passes; returns
        /// the messages (none on timeout) and the cursor after them.
        /// </summary>
        public IList<string> Take(int transportId, TimeSpan timeout, CancellationToken cancellationToken, out string cursor)
        {
            DateTime until = DateTime.UtcNow + timeout;
            lock (this)
            {
                while (_messages.Count == 0 && !_removed && _transportId == transportId && !cancellationToken.IsCancellationRequested)
                {
                    TimeSpan left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    Monitor.Wait(this, left < TimeSpan.FromSeconds(1) ? left : TimeSpan.FromSeconds(1));
                }

                var taken = new List<string>();
                if (_transportId == transportId)
                {
                    while (_messages.Count > 0)
                    {
                        taken.Add(_messages.Dequeue());
                        _cursor++;
                    }
                }
                cursor = _cursor.ToString(CultureInfo.InvariantCulture);
                return taken;
            }
        }

        public void MarkRemoved()
        {
            lock (this)
            {
                _removed = true;
                _messages.Clear();
                Monitor.PulseAll(this);
            }
        }
    }
}
