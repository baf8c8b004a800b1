// Stand-in for part of BrideTra's native half (not in the source tree): the native logger that
// GatewayLibrary builds around its managed Log and installs for the native code (Module1.LoggerConstruct, SetLogging).
using System;
using System.Runtime.InteropServices;
using ValteMex.Logging;

namespace BrideTra
{
    /// <summary>
    /// The logging interface the native code writes through. It lives in unmanaged memory and
    /// reaches the managed Log through a GC handle.
    /// </summary>
    public unsafe struct ILogging
    {
        internal IntPtr m_log;

        private Log TargetLog
        {
            get { return m_log == IntPtr.Zero ? null : (Log)GCHandle.FromIntPtr(m_log).Target; }
        }

        public void Info(string message)
        {
            Log log = TargetLog;
            if (log != null)
            {
                log.Info(message);
            }
        }

        public void Debug(string message)
        {
            Log log = TargetLog;
            if (log != null)
            {
                log.Debug(message);
            }
        }

        public void Error(string message)
        {
            Log log = TargetLog;
            if (log != null)
            {
                log.Error(message);
            }
        }
    }

    /// <summary>
    /// The ILogging that writes to one managed Log; its ILogging is its first field, so a Logger
    /// pointer is also an ILogging pointer.
    /// </summary>
    public unsafe struct Logger
    {
        internal ILogging m_logging;
    }
}
