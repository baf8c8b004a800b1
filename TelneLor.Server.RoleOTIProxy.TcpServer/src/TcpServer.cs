/*
 * Start puts a listener on the configured port and runs a long-running loop that accepts clients.
 * The loop records each client in _clients under _syncLock and serves it on its own task. Serving
 * reads the session id line with a timeout, attaches the connection to the session, then relays
 * console blocks until the console closes, the session ends or the server is cancelled; at the end
 * it detaches, untracks and closes the client. Stop cancels the shared token and stops the
 * listener so the blocked accept throws. It then closes every tracked client so blocked reads
 * fail, and waits briefly for the accept loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.TcpServer.Server
{
    /// <summary>
    /// Accepts the console's TCP connections. A console opens one connection per session and first
    /// sends the session id as one line of ASCII text (ended by LF, CR LF or NUL). For a session the
    /// engine holds, the connection becomes the session's TcpServerConnectionInfo and the session state
    /// becomes MrcConsoleConnected; from then on the bytes the console sends go to the session's agent
    /// connection, and the agent's bytes come back on the same connection (the agent's joining is
    /// announced to the console by the SignalR connection). Any other connection is closed.
    /// </summary>
    public class TcpServer : IDisposable
    {
        /// <summary>
        /// Longest session id ReadSessionId accepts; a trailing CR counts toward it.
        /// </summary>
        private const int MaxSessionIdLength = 64;
        /// <summary>
        /// Bounds only the wait for the id line; ReadSessionId lifts it once the line is read.
        /// </summary>
        private static readonly TimeSpan SessionIdReadTimeout = TimeSpan.FromSeconds(30);

        private readonly TcpServerConfiguration _configuration;
        private readonly ISessionEngine _sessionEngine;
        private readonly ISWLogger _log;
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Clients accepted and still being served, guarded by _syncLock: their count is checked
        /// against MaxConnections, and Stop closes them all.
        /// </summary>
        private readonly HashSet<TcpClient> _clients = new HashSet<TcpClient>();
        private readonly object _syncLock = new object();
        private TcpListener _listener;
        private Task _acceptTask;
        private bool _disposed;

        public TcpServer(TcpServerConfiguration configuration, ISessionEngine sessionEngine, ISWLogger log, CancellationToken cancellationToken)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (sessionEngine == null)
            {
                throw new ArgumentNullException("sessionEngine");
            }

            _configuration = configuration;
            _sessionEngine = sessionEngine;
            _log = log;
            // Linked, so cancelling the caller's token ends the accept and relay loops as Stop
            // does, though only Stop also closes the listener and the clients.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        }

        public void Start()
        {
            _log.InfoFormat("TcpServer - Starting tcp server on proxy role on port {0}.", _configuration.Port);
            _listener = new TcpListener(IPAddress.Any, _configuration.Port);
            _listener.Start();
            // LongRunning gives the blocking accept loop its own thread rather than a pool thread.
            _acceptTask = Task.Factory.StartNew(AcceptConnections, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            _log.Info("TcpServer - Tcp server on proxy role has been started. Listening for incoming connections...");
        }

        public void Stop()
        {
            _log.Info("TcpServer - Stopping tcp server on proxy role.");
            _cancellationTokenSource.Cancel();

            if (_listener != null)
            {
                // Cancelling alone does not wake AcceptTcpClient; stopping the listener makes it
                // throw, which ends the loop.
                _listener.Stop();
            }

            List<TcpClient> clients;
            lock (_syncLock)
            {
                // Copied under the lock and closed outside it; each close makes that client's
                // serving read fail, and its finally takes the same lock to remove the client.
                clients = new List<TcpClient>(_clients);
                _clients.Clear();
            }

            foreach (var client in clients)
            {
                client.Close();
            }

            // A loop that has not ended within 5 s is only logged; Stop returns anyway.
            if (_acceptTask != null && !_acceptTask.Wait(TimeSpan.FromSeconds(5)))
            {
                _log.Warn("TcpServer - connection acceptor task was unable to stop within 5 seconds timeout.");
            }

            _log.Info("TcpServer - Tcp server on proxy role has been stopped.");
        }

        private void AcceptConnections()
        {
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception ex)
                {
                    // After Stop the throw is expected and not logged; any accept failure ends the
                    // loop, so no later connection is taken.
                    if (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        _log.ErrorFormat("TcpServer - Error occurred during waiting for incoming connection - {0}, stack trace - {1}.", ex.Message, ex.StackTrace);
                    }
                    return;
                }

                lock (_syncLock)
                {
                    // The count includes connections still reading their id. Example: with
                    // MaxConnections 2 and two consoles being served, a third is closed at once; a
                    // value of 0 refuses every connection.
                    if (_clients.Count >= _configuration.MaxConnections)
                    {
                        _log.WarnFormat("TcpServer - Incoming connection was refused because limit of maximum connections ({0}) has been reached.", _configuration.MaxConnections);
                        client.Close();
                        continue;
                    }
                    _clients.Add(client);
                }

                // CancellationToken.None makes the task run even if Stop cancels at this moment,
                // so its finally always untracks and closes the client.
                Task.Factory.StartNew(() => ServeConnection(client), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
        }

        private void ServeConnection(TcpClient client)
        {
            string sessionId = null;
            TcpServerConnectionInfo connection = null;
            try
            {
                sessionId = ReadSessionId(client);
                // An empty or unreadable id is handled like an unknown session, and finally closes
                // the connection.
                var session = string.IsNullOrEmpty(sessionId) ? null : _sessionEngine.GetSessionConnectionInfo(sessionId);
                if (session == null)
                {
                    _log.WarnFormat("TcpServer - Session engine cannot find session id. Session id: {0}.", sessionId);
                    return;
                }

                // A console already connected to the session keeps it and the newcomer is closed;
                // a disconnected earlier connection is replaced.
                if (session.TcpServerConnectionInfo != null && session.TcpServerConnectionInfo.IsConnected)
                {
                    _log.WarnFormat("TcpServer - Console is already connected to session. Session id: {0}.", sessionId);
                    return;
                }

                connection = new TcpServerConnectionInfo(client, sessionId);
                session.TcpServerConnectionInfo = connection;
                session.Session.LastModified = DateTime.UtcNow;
                session.Session.SessionState = OtiSessionState.MrcConsoleConnected;
                session.Session.Save();
                _log.InfoFormat("TcpServer - Console connected. Session id: {0}.", sessionId);

                // Blocks for the life of the connection.
                RelayConsoleData(connection, sessionId);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("TcpServer - Exception caught during console connection. Session id: {0}, Exception message: {1}, Stack trace: {2}.", sessionId, ex.Message, ex.StackTrace);
            }
            finally
            {
                if (connection != null)
                {
                    // Looked up again because the session may have ended meanwhile; the connection
                    // is cleared only if it is still this one, so a console that later replaced it
                    // stays attached.
                    var session = _sessionEngine.GetSessionConnectionInfo(sessionId);
                    if (session != null && session.TcpServerConnectionInfo == connection)
                    {
                        session.TcpServerConnectionInfo = null;
                    }
                    _log.InfoFormat("TcpServer - Console disconnected. Session id: {0}.", sessionId);
                }

                lock (_syncLock)
                {
                    _clients.Remove(client);
                }
                // Runs whether or not the session was found, so refused connections are closed
                // here too.
                client.Close();
            }
        }

        /// <summary>
        /// Hands each block the console sends to the session's agent connection, counting it as
        /// session traffic, until the console closes the connection.
        /// </summary>
        private void RelayConsoleData(TcpServerConnectionInfo connection, string sessionId)
        {
            int bytesRead;
            byte[] bytesData;
            while (!_cancellationTokenSource.IsCancellationRequested && connection.TryRead(_log, out bytesRead, out bytesData))
            {
                // TryRead fills an 8192-byte buffer, so the block is copied to its exact size; 300
                // bytes read give a 300-byte array and add 300 to Traffic.
                var data = new byte[bytesRead];
                Buffer.BlockCopy(bytesData, 0, data, 0, bytesRead);

                // Fetched for each block, so a session that ends mid-connection stops the relay
                // and ServeConnection's finally closes the client.
                var session = _sessionEngine.GetSessionConnectionInfo(sessionId);
                if (session == null)
                {
                    _log.WarnFormat("TcpServer - Session has ended. Data ignored. Session id: {0}.", sessionId);
                    return;
                }

                if (session.SignalRConnectionInfo == null)
                {
                    _log.WarnFormat("TcpServer - Agent has not connected. Data ignored. Session id: {0}.", sessionId);
                    // The block is dropped but the connection stays open, so data sent before the
                    // agent joins is not relayed while later data is.
                    continue;
                }

                // Traffic counts both directions: the console's block here and, through the
                // callback, the length of each buffer handed to it.
                session.Session.Traffic += data.Length;
                session.SignalRConnectionInfo.Receive(sessionId, data, buffer =>
                {
                    session.Session.Traffic += buffer.Length;
                }
                , _log);

                _log.DebugFormat("TcpServer - Data received from console, sessionId - {0}", sessionId);
            }
        }

        /// <summary>
        /// Reads the first line the console sends; null when it sends none in time.
        /// </summary>
        private static string ReadSessionId(TcpClient client)
        {
            // A ReadByte that waits longer than this throws, and ServeConnection logs the error
            // and closes the connection.
            client.ReceiveTimeout = (int)SessionIdReadTimeout.TotalMilliseconds;
            var stream = client.GetStream();
            var text = new StringBuilder();
            // Runs while at most 64 characters are held: a 64-character id ended by LF is
            // accepted, but the same id ended by CR LF returns null because the CR is the 65th
            // character.
            while (text.Length <= MaxSessionIdLength)
            {
                int value = stream.ReadByte();
                if (value < 0)
                {
                    // The console closed before ending the line.
                    return null;
                }

                if (value == '\n' || value == 0)
                {
                    // Reset to 0, meaning no timeout, so relay reads can wait for as long as the
                    // console is idle.
                    client.ReceiveTimeout = 0;
                    // The trailing CR and then surrounding whitespace are removed, so " abc \r\n"
                    // gives "abc". Each byte becomes one char, so only ASCII ids read as sent.
                    return text.ToString().TrimEnd('\r').Trim();
                }

                text.Append((char)value);
            }

            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Stop is skipped once cancellation has happened, so disposing after Stop does not
                // stop twice.
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    Stop();
                }
                _cancellationTokenSource.Dispose();
            }
            _disposed = true;
        }
    }
}
