// Stand-in for part of BrideTra's native half (not in the source tree): the members of
// ManagedSocketWrapper whose bodies were native.
namespace BrideTra
{
    public unsafe partial class ManagedSocketWrapper
    {
        /// <summary>
        /// The client's IP address, taken when the wrapper was made, so it can still be read after
        /// the socket is freed.
        /// </summary>
        private string m_remoteIpAddress;

        public string RemoteIpAddress
        {
            get
            {
                if (m_remoteIpAddress == null && m_pSocket != null)
                {
                    m_remoteIpAddress = m_pSocket->RemoteIpAddress;
                }
                return m_remoteIpAddress ?? string.Empty;
            }
        }

        /// <summary>
        /// ~ManagedSocketWrapper: frees the socket, then the aborter it pointed at.
        /// </summary>
        private void ReleaseNative()
        {
            if (m_pSocket != null)
            {
                m_remoteIpAddress = RemoteIpAddress;
                CkSocket.DeleteInstance(m_pSocket);
                m_pSocket = null;
            }

            if (m_pSocketAborter != null)
            {
                Module1.delete(m_pSocketAborter);
                m_pSocketAborter = null;
            }
        }
    }
}
