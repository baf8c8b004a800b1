/*
 * Wraps one native client socket and pairs it with a native aborter object. The aborter is
 * registered as the socket's event callback target, so CloseClientSocket requests an abort through
 * it instead of closing the socket directly. The wrapper also reports connection state and sends
 * auth-failure and session-failure messages over the same socket. Both dispose paths end in
 * ReleaseNative.
 */
using System;
using TelneLor.Server.RoleMobileGateway.Common;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using MrcMessages;
using GatewayMessages;


namespace BrideTra
{
    public unsafe partial class ManagedSocketWrapper : EventArgs, IDisposable
    {
        private unsafe CkSocket* m_pSocket;

        private unsafe CkSocketAborter* m_pSocketAborter;

        internal unsafe ManagedSocketWrapper(CkSocket* pClientSocket)
        {
            {
                m_pSocket = pClientSocket;
                // 40-byte block; if constructing the aborter throws, the finally deletes the block
                // and the exception propagates, with the socket pointer already stored.
                CkSocketAborter* memory = (CkSocketAborter*)Module1.@new(40u);
                bool constructed = false;
                CkSocketAborter* aborter;
                try
                {
                    if (memory != null)
                    {
                        aborter = Module1.SocketAborterConstruct(memory);
                        constructed = true;
                    }
                    else
                    {
                        // A null allocation yields a null aborter, which is still registered as
                        // the callback object and makes CloseClientSocket do nothing.
                        aborter = null;
                        constructed = true;
                    }
                }
                finally
                {
                    if (!constructed)
                    {
                        Module1.delete(memory);
                    }
                }
                m_pSocketAborter = aborter;
                Module1.SocketSetHeartbeatMs(m_pSocket, 100);
                // The heartbeat is set to 100 ms before the aborter is attached, and the aborter
                // pointer is passed as the socket's progress callback type.
                Module1.SocketSetEventCallbackObject(m_pSocket, (CkBaseProgress*)m_pSocketAborter);
            }
        }

        public CkSocket* Socket()
        {
            return m_pSocket;
        }

        public bool IsConnected
        {
            get
            {
                // Queried from the native socket on every read; nothing is cached.
                return Module1.SocketIsConnected(m_pSocket);
            }
        }

        public void CloseClientSocket()
        {
            if (m_pSocketAborter != null)
            {
                Module1.SocketAborterAbort(m_pSocketAborter);
            }
        }

        private void DisposeManaged()
        {
            ReleaseNative();
        }

        /// <summary>
        /// Both the explicit and the finalizer paths end in ReleaseNative().
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool SendAuthInfoFailed(_AUTH_INFO_FAILED* message)
        {
            // Returns the native call's result directly as the send outcome.
            return Module1.SendAuthInfoFailed(m_pSocket, message, 0);
        }

        public bool SendSessionFailed(_MSG_GW_SESSION_FAILED* message)
        {
            return Module1.SendSessionFailed(m_pSocket, message, 0);
        }
    }
}
