/*
 * Wraps one accepted console socket that two threads use. The relay loop calls TryRead, which
 * blocks for up to 8192 bytes. Agent data arrives through Receive, which queues bytes in _pending
 * under _writeSync; Flush then writes the whole queue in one locked step, so concurrent writes do
 * not interleave. Shutdown and Dispose set _isShutdown, which makes IsConnected false and stops
 * logging of a read that fails because the socket was closed on purpose.
 */
using System;
using System.IO;
using System.Net.Sockets;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.TcpServer.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.TcpServer.Server
{
    /// <summary>
    /// One console connection of a session: bytes read from it go to the agent, bytes given to
    /// Receive go to the console.
    /// </summary>
    public sealed class TcpServerConnectionInfo : ITcpServerConnectionInfo, IDisposable
    {
        private const int ReadBufferSize = 8192;

        private readonly TcpClient _client;
        private readonly Stream _stream;
        private readonly object _writeSync = new object();
        /// <summary>
        /// Bytes queued by Receive and not yet written; touched only under _writeSync.
        /// </summary>
        private readonly MemoryStream _pending = new MemoryStream();
        /// <summary>
        /// Volatile because it is set on one thread and read by the thread blocked in TryRead.
        /// </summary>
        private volatile bool _isShutdown;

        public TcpServerConnectionInfo(TcpClient client, string sessionId)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            _client = client;
            _stream = client.GetStream();
            SessionId = sessionId;
        }

        public string SessionId { get; set; }

        public bool IsConnected
        {
            // Socket.Connected reflects the last socket operation, so a console that vanished
            // unnoticed still counts as connected until a read or write fails.
            get { return !_isShutdown && _client.Client != null && _client.Connected; }
        }

        /// <summary>
        /// Blocks until the console sends bytes; false when it has closed the connection or reading
        /// failed.
        /// </summary>
        public bool TryRead(ISWLogger logger, out int bytesRead, out byte[] bytesData)
        {
            bytesData = new byte[ReadBufferSize];
            bytesRead = 0;
            try
            {
                bytesRead = _stream.Read(bytesData, 0, bytesData.Length);
            }
            catch (Exception ex)
            {
                if (!_isShutdown)
                {
                    logger.DebugFormat("TcpServerConnectionInfo - Reading from console connection failed. Session id: {0}, Exception message: {1}.", SessionId, ex.Message);
                }
                return false;
            }

            // A zero-byte read means the console closed its side.
            return bytesRead > 0;
        }

        /// <summary>
        /// Writes the bytes queued by Receive to the console.
        /// </summary>
        public void Flush(Action<byte[]> logTraffic)
        {
            byte[] flushed;
            lock (_writeSync)
            {
                if (_pending.Length == 0)
                {
                    return;
                }

                // The queue is emptied before the write, so bytes of a write that throws are not
                // sent again.
                flushed = _pending.ToArray();
                _pending.SetLength(0);
                // Writing inside the lock keeps blocks from concurrent Receive calls in the order
                // they were queued.
                _stream.Write(flushed, 0, flushed.Length);
                _stream.Flush();
            }

            if (logTraffic != null)
            {
                // Called outside the lock with the bytes just written; with an empty queue it is
                // not called.
                logTraffic(flushed);
            }
        }

        /// <summary>
        /// Sends the agent's bytes to the console.
        /// </summary>
        public void Receive(string sessionId, byte[] buffer, Action<byte[]> logTraffic, ISWLogger logger)
        {
            try
            {
                lock (_writeSync)
                {
                    _pending.Write(buffer, 0, buffer.Length);
                }
                // Write errors are logged here, not thrown to the caller.
                Flush(logTraffic);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("TcpServerConnectionInfo - Exception caught during sending data to console. Session Id: {0}, Exception message: {1}, Stack trace: {2}.",
                    sessionId, ex.Message, ex.StackTrace));
            }
        }

        public void Shutdown(ISWLogger logger)
        {
            // A repeated call does nothing, so closing twice logs only once.
            if (_isShutdown)
            {
                return;
            }
            _isShutdown = true;

            try
            {
                logger.Info(string.Format("TcpServerConnectionInfo - Closing console connection. Session id: {0}.", SessionId));
                _client.Close();
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("TcpServerConnectionInfo - Exception caught during console connection shutdown. Session id: {0}, Exception message: {1}, Stack trace: {2}",
                    SessionId, ex.Message, ex.StackTrace));
            }
        }

        public void Dispose()
        {
            _isShutdown = true;
            // Unlike Shutdown, it closes without logging and also frees the queue.
            _client.Close();
            _pending.Dispose();
        }
    }
}
