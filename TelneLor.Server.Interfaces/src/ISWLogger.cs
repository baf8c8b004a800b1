using System;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// The server's logger: each level takes a message, a message with its exception, or a format
    /// with its arguments.
    /// </summary>
    public interface ISWLogger
    {
        void Trace(object message);
        void TraceFormat(string format, params object[] args);
        void VerboseFormat(string format, params object[] args);
        void Debug(object message);
        void Debug(object message, Exception exception);
        void DebugFormat(string format, params object[] args);
        void Info(object message);
        void Info(object message, Exception exception);
        void InfoFormat(string format, params object[] args);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormat(string format, params object[] args);
        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, params object[] args);
    }
}
