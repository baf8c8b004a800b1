/*
 * Holds a raw pointer to a native protocol engine that the caller passes in, and returns it on
 * request. Disposing only clears the pointer, on both the explicit and the finalizer branch. The
 * engine itself is never deleted here.
 */
using System;
using TelneLor.Server.RoleMobileGateway.Common;
using ValteMex.Logging;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security.Permissions;

namespace BrideTra
{
    public sealed unsafe class AgentToClientProtocolEngineWrapper : IDisposable
    {
        /// <summary>
        /// Becomes null after either release path, so GetInstance returns null once the wrapper has
        /// been disposed.
        /// </summary>
        private unsafe AgentToClientProtocolEngine* m_pAgentToClientProtocolEngine;

        public unsafe AgentToClientProtocolEngineWrapper(AgentToClientProtocolEngine* pAgentEngine)
        {
            m_pAgentToClientProtocolEngine = pAgentEngine;
        }

        private unsafe void ReleaseEngine()
        {
            m_pAgentToClientProtocolEngine = null;
        }

        private unsafe void ReleaseEngineOnFinalize()
        {
            m_pAgentToClientProtocolEngine = null;
        }

        public unsafe AgentToClientProtocolEngine* GetInstance()
        {
            return m_pAgentToClientProtocolEngine;
        }

        /// <summary>
        /// Both branches end the same way: true goes through ReleaseEngine, false through
        /// ReleaseEngineOnFinalize, and each nulls the pointer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseEngine();
                return;
            }
            ReleaseEngineOnFinalize();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
