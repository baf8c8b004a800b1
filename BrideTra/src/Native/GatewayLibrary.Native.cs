// Stand-in for part of BrideTra's native half (not in the source tree): the members of GatewayLibrary
// that the visible code and the gateway executive call but whose bodies were native.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using TelneLor.Server.Common;
using TelneLor.Server.RoleMobileGateway.Common;

namespace BrideTra
{
    public sealed partial class GatewayLibrary
    {
        /// <summary>How many clients may wait to be accepted.</summary>
        private const int ListenBacklog = 25;

        /// <summary>
        /// Listens for mobile clients on the port over TLS, showing them the certificate with the
        /// thumbprint (from the local machine's personal store). Each accepted client is raised
        /// through OnClientSocketConnected on the listening thread. False when the certificate or
        /// the port cannot be had.
        /// </summary>
        public unsafe bool OpenListeningSocket(int port, string certificateThumbprint)
        {
            X509Certificate2 certificate = CertificateValidation.GetCertificateByThumbprint(certificateThumbprint, StoreName.My, StoreLocation.LocalMachine);
            if (certificate == null)
            {
                _log.ErrorFormat("GatewayLibrary::OpenListeningSocket() the certificate [{0}] is not in the local machine's personal store.", certificateThumbprint);
                return false;
            }

            CkSocket* listeningSocket = CkSocket.CreateInstance();
            if (!listeningSocket->InitSslServer(certificate) || !listeningSocket->BindAndListen(port, ListenBacklog))
            {
                _log.ErrorFormat("GatewayLibrary::OpenListeningSocket() cannot listen on port {0}: {1}", port, listeningSocket->LastErrorText);
                CkSocket.DeleteInstance(listeningSocket);
                return false;
            }

            m_pListeningSocket = listeningSocket;
            m_pShutdown.Reset();
            m_listeningSocketThread = new Thread(ListeningSocketThreadProc);
            m_listeningSocketThread.Name = "GatewayListeningSocket";
            m_listeningSocketThread.IsBackground = true;
            m_listeningSocketThread.Start();
            _log.Info(string.Format("GatewayLibrary::OpenListeningSocket() listening on port {0}.", port));
            return true;
        }

        /// <summary>
        /// Serves one accepted client on the calling (thread pool) thread until its conversation
        /// ends, then closes its session and frees the task. False when serving it failed.
        /// </summary>
        public unsafe bool ProcessClientMessages(TaskInfo taskInfo)
        {
            taskInfo.ThreadID = Thread.CurrentThread.ManagedThreadId;
            bool result;
            try
            {
                result = taskInfo.GetClientToAgentProtocolEngine()->ProcessMessages(taskInfo, m_ExecutiveServices);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("GatewayLibrary::ProcessClientMessages() error serving {0}: {1}", taskInfo.ClientSocketWrapper.RemoteIpAddress, ex.Message);
                result = false;
            }
            finally
            {
                SessionInfo session = taskInfo.Session;
                if (session != null)
                {
                    // The session manager signals the session's cancel (which closes the socket)
                    // under its lock, so once this returns no other thread is in that handler.
                    m_ExecutiveServices.CloseSession(session.ID);
                    session.AgentThreadComplete.Set();
                    raise_OnClientSocketDisconnected(this, session);
                }
                Module1.SocketClose(taskInfo.ClientSocketWrapper.Socket(), 0);
                taskInfo.Dispose();
            }
            return result;
        }

        private unsafe void ListeningSocketThreadProc()
        {
            CkSocket* listeningSocket = m_pListeningSocket;
            while (!m_pShutdown.WaitOne(0))
            {
                CkSocket* clientSocket = listeningSocket->AcceptNextConnection(m_acceptConnectionTimeout);
                if (clientSocket == null)
                {
                    if (!listeningSocket->IsListening && !m_pShutdown.WaitOne(0))
                    {
                        string message = "The gateway's listening socket failed: " + listeningSocket->LastErrorText;
                        _log.Error(message);
                        RaiseFatalError(message);
                        return;
                    }
                    continue;
                }

                var clientSocketWrapper = new ManagedSocketWrapper(clientSocket);
                try
                {
                    raise_OnClientSocketConnected(this, clientSocketWrapper);
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("GatewayLibrary::ListeningSocketThreadProc() the client {0} could not be handed on: {1}", clientSocketWrapper.RemoteIpAddress, ex.Message);
                }
            }
        }

        private void RaiseFatalError(string message)
        {
            try
            {
                raise_OnFatalError(this, new ErrorInfo(message));
            }
            catch (Exception ex)
            {
                // The handler reports the error by throwing; the listening thread ends here.
                _log.ErrorFormat("GatewayLibrary::ListeningSocketThreadProc() fatal error raised: {0}", ex.Message);
            }
        }

        /// <summary>
        /// ~GatewayLibrary: frees the listening socket and the native logger.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            if (m_pListeningSocket != null)
            {
                CkSocket.DeleteInstance(m_pListeningSocket);
                m_pListeningSocket = null;
            }

            if (m_pLogger != null)
            {
                Module1.SetLogging(null);
                Module1.LoggerDestroy(m_pLogger);
                Module1.delete(m_pLogger);
                m_pLogger = null;
            }
        }
    }
}
