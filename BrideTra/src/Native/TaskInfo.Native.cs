// Stand-in for part of BrideTra's native half (not in the source tree): the members of TaskInfo
// whose bodies were native.
namespace BrideTra
{
    public unsafe partial class TaskInfo
    {
        /// <summary>
        /// One accepted client: its socket and the engine that will serve it.
        /// </summary>
        public TaskInfo(ManagedSocketWrapper clientSocketWrapper)
        {
            m_pClientSocketWrapper = clientSocketWrapper;
            m_clientToAgentProtocolEngine = ClientToAgentProtocolEngine.Create(clientSocketWrapper.Socket());
        }

        /// <summary>
        /// ~TaskInfo: frees the engine and the client socket.
        /// </summary>
        private void ReleaseNative()
        {
            if (m_clientToAgentProtocolEngine != null)
            {
                ClientToAgentProtocolEngine.Destroy(m_clientToAgentProtocolEngine);
                m_clientToAgentProtocolEngine = null;
            }

            if (m_pClientSocketWrapper != null)
            {
                m_pClientSocketWrapper.Dispose();
            }
        }
    }
}
