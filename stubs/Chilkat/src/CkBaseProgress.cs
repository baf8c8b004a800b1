// Stand-in for Chilkat's native C++ CkBaseProgress class: written from this product's callers (the
// gateway library, which hands a socket a progress object through a CkBaseProgress pointer); not the
// library's code.
using System;
using System.Threading;

/// <summary>
/// The progress object a CkSocket consults while it waits. It lives in unmanaged memory, so a
/// derived native object (for example the gateway's socket aborter) embeds it as its first field,
/// and a pointer to the derived object is also a pointer to this.
/// </summary>
public unsafe struct CkBaseProgress
{
    /// <summary>Non-zero once an abort has been asked for.</summary>
    private int m_abort;

    /// <summary>The socket this object was given to (see CkSocket.EventCallbackObject); zero for none.</summary>
    internal IntPtr m_owner;

    /// <summary>
    /// Puts the object in its starting state: no abort asked for.
    /// </summary>
    public void Initialize()
    {
        Volatile.Write(ref m_abort, 0);
        m_owner = IntPtr.Zero;
    }

    /// <summary>
    /// Stops the socket holding this object: its connection is closed at once, so a wait in
    /// progress ends, and every later operation finds the abort.
    /// </summary>
    public void RequestAbort()
    {
        Volatile.Write(ref m_abort, 1);
        CkSocket.AbortConnection(m_owner);
    }

    /// <summary>
    /// True once an abort has been asked for; the socket checks this every HeartbeatMs while it
    /// waits.
    /// </summary>
    public bool AbortCheck()
    {
        return Volatile.Read(ref m_abort) != 0;
    }
}
