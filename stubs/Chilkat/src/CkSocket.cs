// Stand-in for Chilkat's native C++ CkSocket class: written from this product's callers (the gateway
// library's native half); not the library's code.
// Hands on to System.Net.Sockets (TcpListener, TcpClient) and SslStream.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

/// <summary>
/// A TCP socket that either listens (and, once given a certificate, accepts TLS clients) or is one
/// connection. It lives in unmanaged memory, as its callers hold CkSocket pointers: CreateInstance
/// makes one and DeleteInstance frees it. Its managed half (listener, connection, TLS stream) is
/// reached through a GC handle.
/// </summary>
public unsafe struct CkSocket
{
    /// <summary>How long a TLS handshake of an accepted client may take.</summary>
    private const int HandshakeTimeoutMs = 10000;

    private IntPtr m_state;
    private CkBaseProgress* m_progress;
    private int m_heartbeatMs;

    /// <summary>
    /// The managed half of one socket.
    /// </summary>
    private sealed class SocketState
    {
        public readonly object SyncRoot = new object();
        public TcpListener Listener;
        public X509Certificate2 ServerCertificate;
        public TcpClient Client;
        public Stream Stream;
        public string RemoteIpAddress = string.Empty;
        public IAsyncResult PendingRead;
        public readonly byte[] ReadBuffer = new byte[16384];
        public readonly MemoryStream Received = new MemoryStream();
        public string LastErrorText = string.Empty;
        public bool Closed;
    }

    /// <summary>
    /// Makes a socket that is neither listening nor connected.
    /// </summary>
    public static CkSocket* CreateInstance()
    {
        CkSocket* socket = (CkSocket*)Marshal.AllocHGlobal(sizeof(CkSocket));
        socket->m_state = GCHandle.ToIntPtr(GCHandle.Alloc(new SocketState()));
        socket->m_progress = null;
        socket->m_heartbeatMs = 0;
        return socket;
    }

    /// <summary>
    /// Closes the socket and frees it; the pointer is not valid afterwards.
    /// </summary>
    public static void DeleteInstance(CkSocket* socket)
    {
        if (socket == null)
        {
            return;
        }

        socket->Close(0);
        if (socket->m_progress != null)
        {
            socket->m_progress->m_owner = IntPtr.Zero;
        }
        GCHandle.FromIntPtr(socket->m_state).Free();
        socket->m_state = IntPtr.Zero;
        Marshal.FreeHGlobal((IntPtr)socket);
    }

    private SocketState State
    {
        get { return (SocketState)GCHandle.FromIntPtr(m_state).Target; }
    }

    /// <summary>What went wrong in the last call that failed.</summary>
    public string LastErrorText
    {
        get { return State.LastErrorText; }
    }

    /// <summary>
    /// While the socket waits, it consults its progress object every this many milliseconds; 0
    /// waits without consulting it.
    /// </summary>
    public int HeartbeatMs
    {
        get { return m_heartbeatMs; }
        set { m_heartbeatMs = value; }
    }

    /// <summary>
    /// The progress object whose abort stops the socket; null for none.
    /// </summary>
    public CkBaseProgress* EventCallbackObject
    {
        get { return m_progress; }
        set
        {
            if (m_progress != null)
            {
                m_progress->m_owner = IntPtr.Zero;
            }
            m_progress = value;
            if (m_progress != null)
            {
                m_progress->m_owner = m_state;
            }
        }
    }

    /// <summary>True while the socket listens for clients.</summary>
    public bool IsListening
    {
        get { return State.Listener != null; }
    }

    /// <summary>True while the socket is a connection that neither side has closed.</summary>
    public bool IsConnected
    {
        get
        {
            SocketState state = State;
            lock (state.SyncRoot)
            {
                return !state.Closed && state.Client != null && state.Client.Connected;
            }
        }
    }

    /// <summary>The peer's IP address of a connection; empty for a listening socket.</summary>
    public string RemoteIpAddress
    {
        get { return State.RemoteIpAddress; }
    }

    /// <summary>
    /// Gives a listening socket the certificate (with its private key) that it shows the clients
    /// it accepts; from then on every accepted client is a TLS connection.
    /// </summary>
    public bool InitSslServer(X509Certificate2 certificate)
    {
        SocketState state = State;
        if (certificate == null || !certificate.HasPrivateKey)
        {
            return Fail(state, "The server certificate is missing or has no private key.");
        }

        state.ServerCertificate = certificate;
        return Succeed(state);
    }

    /// <summary>
    /// Listens on every local address at the port.
    /// </summary>
    public bool BindAndListen(int port, int backlog)
    {
        SocketState state = State;
        try
        {
            var listener = new TcpListener(IPAddress.Any, port);
            listener.Start(backlog);
            lock (state.SyncRoot)
            {
                state.Listener = listener;
                state.Closed = false;
            }
            return Succeed(state);
        }
        catch (Exception ex)
        {
            return Fail(state, ex.Message);
        }
    }

    /// <summary>
    /// Waits up to maxWaitMs for a client; returns the new connection (after its TLS handshake
    /// when the socket is an SSL server), or null when none came or its handshake failed.
    /// </summary>
    public CkSocket* AcceptNextConnection(int maxWaitMs)
    {
        SocketState state = State;
        TcpListener listener = state.Listener;
        if (listener == null)
        {
            Fail(state, "The socket is not listening.");
            return null;
        }

        try
        {
            if (!listener.Server.Poll(maxWaitMs * 1000, SelectMode.SelectRead))
            {
                Fail(state, "No connection arrived within the wait.");
                return null;
            }
        }
        catch (Exception ex)
        {
            // The listening socket itself failed: it listens no more.
            lock (state.SyncRoot)
            {
                state.Listener = null;
            }
            listener.Stop();
            Fail(state, ex.Message);
            return null;
        }

        TcpClient client;
        try
        {
            client = listener.AcceptTcpClient();
        }
        catch (Exception ex)
        {
            Fail(state, ex.Message);
            return null;
        }

        Stream stream = client.GetStream();
        try
        {
            if (state.ServerCertificate != null)
            {
                client.ReceiveTimeout = HandshakeTimeoutMs;
                client.SendTimeout = HandshakeTimeoutMs;
                var sslStream = new SslStream(stream, false);
                sslStream.AuthenticateAsServer(state.ServerCertificate, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                client.ReceiveTimeout = 0;
                client.SendTimeout = 0;
                stream = sslStream;
            }
        }
        catch (Exception ex)
        {
            client.Close();
            Fail(state, "TLS handshake failed: " + ex.Message);
            return null;
        }

        CkSocket* connection = CreateInstance();
        SocketState connectionState = connection->State;
        connectionState.Client = client;
        connectionState.Stream = stream;
        connectionState.RemoteIpAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
        Succeed(state);
        return connection;
    }

    /// <summary>
    /// Sends the text as UTF-8.
    /// </summary>
    public bool SendString(string text)
    {
        SocketState state = State;
        Stream stream = state.Stream;
        if (stream == null || state.Closed)
        {
            return Fail(state, "The socket is not connected.");
        }

        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            return Succeed(state);
        }
        catch (Exception ex)
        {
            CloseConnection(state);
            return Fail(state, ex.Message);
        }
    }

    /// <summary>
    /// Reads UTF-8 text up to and including the next CRLF; null when the connection ended, failed
    /// or was aborted first.
    /// </summary>
    public string ReceiveToCRLF()
    {
        SocketState state = State;
        while (true)
        {
            byte[] received = state.Received.ToArray();
            for (int i = 0; i + 1 < received.Length; i++)
            {
                if (received[i] == '\r' && received[i + 1] == '\n')
                {
                    state.Received.SetLength(0);
                    state.Received.Write(received, i + 2, received.Length - i - 2);
                    Succeed(state);
                    return Encoding.UTF8.GetString(received, 0, i + 2);
                }
            }

            if (!ReceiveMore(state))
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Closes the listener or the connection; a connection first gets up to maxWaitMs to send what
    /// it still holds.
    /// </summary>
    public bool Close(int maxWaitMs)
    {
        SocketState state = State;
        TcpListener listener;
        lock (state.SyncRoot)
        {
            listener = state.Listener;
            state.Listener = null;
        }

        if (listener != null)
        {
            listener.Stop();
            lock (state.SyncRoot)
            {
                state.Closed = true;
            }
        }

        CloseConnection(state, maxWaitMs);
        return Succeed(state);
    }

    /// <summary>
    /// Reads what has arrived into the received bytes, waiting as long as it takes and checking
    /// the progress object's abort every HeartbeatMs.
    /// </summary>
    private bool ReceiveMore(SocketState state)
    {
        Stream stream = state.Stream;
        if (stream == null || state.Closed)
        {
            return Fail(state, "The socket is not connected.");
        }

        try
        {
            if (state.PendingRead == null)
            {
                if (IsAbortRequested())
                {
                    CloseConnection(state);
                    return Fail(state, "Aborted.");
                }

                state.PendingRead = stream.BeginRead(state.ReadBuffer, 0, state.ReadBuffer.Length, null, null);
            }

            int waitMs = m_heartbeatMs > 0 ? m_heartbeatMs : Timeout.Infinite;
            while (!state.PendingRead.AsyncWaitHandle.WaitOne(waitMs))
            {
                if (IsAbortRequested())
                {
                    CloseConnection(state);
                    return Fail(state, "Aborted.");
                }
            }

            IAsyncResult pendingRead = state.PendingRead;
            state.PendingRead = null;
            int count = stream.EndRead(pendingRead);
            if (count == 0)
            {
                CloseConnection(state);
                return Fail(state, "The peer closed the connection.");
            }

            state.Received.Seek(0, SeekOrigin.End);
            state.Received.Write(state.ReadBuffer, 0, count);
            return Succeed(state);
        }
        catch (Exception ex)
        {
            state.PendingRead = null;
            CloseConnection(state);
            return Fail(state, ex.Message);
        }
    }

    /// <summary>
    /// Closes the connection of the socket whose managed half the handle names (a progress
    /// object's abort); does nothing for a zero handle.
    /// </summary>
    internal static void AbortConnection(IntPtr stateHandle)
    {
        if (stateHandle == IntPtr.Zero)
        {
            return;
        }

        var state = (SocketState)GCHandle.FromIntPtr(stateHandle).Target;
        CloseConnection(state);
        state.LastErrorText = "Aborted.";
    }

    private bool IsAbortRequested()
    {
        return m_progress != null && m_progress->AbortCheck();
    }

    private static void CloseConnection(SocketState state, int maxWaitMs = 0)
    {
        TcpClient client;
        Stream stream;
        lock (state.SyncRoot)
        {
            client = state.Client;
            stream = state.Stream;
            state.Client = null;
            state.Stream = null;
            if (client != null)
            {
                state.Closed = true;
            }
        }

        if (client == null)
        {
            return;
        }

        try
        {
            client.LingerState = new LingerOption(true, maxWaitMs / 1000);
            stream.Close();
        }
        catch (Exception)
        {
            // The connection is going away either way.
        }
        finally
        {
            client.Close();
        }
    }

    private static bool Succeed(SocketState state)
    {
        state.LastErrorText = string.Empty;
        return true;
    }

    private static bool Fail(SocketState state, string message)
    {
        state.LastErrorText = message;
        return false;
    }
}
