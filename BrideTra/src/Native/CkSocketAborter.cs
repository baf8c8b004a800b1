// Stand-in for part of BrideTra's native half (not in the source tree): the progress object through
// which ManagedSocketWrapper.CloseClientSocket stops a client socket (Module1.SocketAborterConstruct, SocketAborterAbort).
namespace BrideTra
{
    /// <summary>
    /// A CkBaseProgress (its first field, so a CkSocketAborter pointer is also a CkBaseProgress
    /// pointer) that aborts the socket it was given to when asked.
    /// </summary>
    public unsafe struct CkSocketAborter
    {
        internal CkBaseProgress m_progress;
    }
}
