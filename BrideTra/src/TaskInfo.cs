/*
 * Bundles the state of one client task: its socket wrapper, session, native client-to-agent
 * protocol engine and owning thread ID. Reads and writes of the thread ID run inside a Lock scope
 * on this object. Both dispose paths end in ReleaseNative.
 */
using System;
using TelneLor.Server.RoleMobileGateway.Common;
using System.Runtime.ExceptionServices;

namespace BrideTra
{
    public unsafe partial class TaskInfo : IDisposable
    {
        private ManagedSocketWrapper m_pClientSocketWrapper;
        private SessionInfo m_session;
        private unsafe ClientToAgentProtocolEngine* m_clientToAgentProtocolEngine;
        private int m_iThreadID;

        /// <summary>
        /// Returns the stored pointer itself, so callers share the same native engine with this
        /// object.
        /// </summary>
        public unsafe ClientToAgentProtocolEngine* GetClientToAgentProtocolEngine()
        {
            return m_clientToAgentProtocolEngine;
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

        public ManagedSocketWrapper ClientSocketWrapper
        {
            get
            {
                return m_pClientSocketWrapper;
            }
        }

        /// <summary>
        /// Unlike ThreadID, reads and writes here take no lock.
        /// </summary>
        public SessionInfo Session
        {
            get
            {
                return m_session;
            }
            set
            {
                m_session = value;
            }
        }

        public int ThreadID
        {
            get
            {
                int iThreadID;
                // The value is copied inside the lock scope and returned only after that scope has
                // ended.
                using (new Lock(this))
                {
                    iThreadID = m_iThreadID;
                }
                return iThreadID;
            }

            set
            {
                using (new Lock(this))
                {
                    m_iThreadID = value;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
