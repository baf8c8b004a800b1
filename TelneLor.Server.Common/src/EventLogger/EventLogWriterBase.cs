using System;
using System.Diagnostics;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.EventLogger
{
    /// <summary>
    /// Base class for implementation of event logging facility.  To be specialized
    /// and used by <see cref="TelneLor.Server.Common.EventLogger.EventLogger"/> class.
    /// </summary>
    public abstract class EventLogWriterBase : IEventLogWriter
    {
        protected EventLogWriterBase(string sourceName, string logName)
        {
            this.sourceName = sourceName;
            this.logName = logName;
        }

        #region IEventLogWriter Members

        private string sourceName = String.Empty;
        private string logName = String.Empty;

        public string SourceName
        {
            get { return sourceName; }
        }

        public string LogName
        {
            get { return logName; }
        }

        public abstract void CreateEventSource();
        public abstract bool EventSourceExists();
        public abstract void WriteEntry(string message, EventLogEntryType type, int eventId);
        public abstract void RemoveEventSource(bool deleteLog);

        #endregion

        /// <summary>
        /// Below this length, the OS will barf when trying to add entries for this source.
        /// </summary>
        protected const int MaxMessageLength = 32700;
    }
}
