/*
 * Creates, removes and writes to a Windows event log source through System.Diagnostics.EventLog,
 * using the source and log names held by the base class. WriteEntry shortens long messages and
 * reports any failure to a static logger instead of throwing.
 */
using System;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.EventLogger
{
    public sealed class EventLogWriter : EventLogWriterBase
    {
        public EventLogWriter(string sourceName, string logName)
            : base(sourceName, logName)
        {

        }

        public override bool EventSourceExists()
        {
            bool sourceExists = System.Diagnostics.EventLog.SourceExists(this.SourceName);
            return sourceExists;
        }

        public override void CreateEventSource()
        {
            // The existence check makes repeated calls harmless; the source is created and logged
            // only once.
            if (!System.Diagnostics.EventLog.SourceExists(this.SourceName))
            {
                System.Diagnostics.EventLog.CreateEventSource(this.SourceName, this.LogName);
                log.InfoFormat("Created Event source [{0}] for log [{1}]", this.SourceName, this.LogName);
            }
        }

        public override void WriteEntry(string message, System.Diagnostics.EventLogEntryType type, int eventId)
        {
            try
            {
                // Text over MaxMessageLength is cut to that length and then gets " (truncated)",
                // so the written entry can exceed the limit by those 12 characters.
                if (message.Length > MaxMessageLength)
                {
                    message = message.Substring(0, MaxMessageLength);
                    message += " (truncated)";
                }

                System.Diagnostics.EventLog.WriteEntry(this.SourceName, message, type, eventId);
            }
            catch (Exception exception)
            {
                // Failures, including a null message, are only logged here, so callers never get
                // an exception from WriteEntry.
                string errorMessage = "Writing message to event log failed. Error: {0}, StackTrace: {1}";
                log.ErrorFormat(errorMessage, exception.Message, exception.StackTrace);
            }
        }

        public override void RemoveEventSource(bool deleteLog)
        {
            if (System.Diagnostics.EventLog.SourceExists(this.SourceName))
            {
                System.Diagnostics.EventLog.DeleteEventSource(this.SourceName);
                log.InfoFormat("Event source [{0}] deleted.", this.SourceName);
            }

            // The source is deleted regardless of deleteLog; the log itself is removed only when
            // asked and present.
            if (deleteLog && System.Diagnostics.EventLog.Exists(this.LogName))
            {
                System.Diagnostics.EventLog.Delete(this.LogName);
                log.InfoFormat("Event log [{0}] deleted.", this.LogName);
            }
        }

        private static readonly ISWLogger log = new SWLogger();
    }
}
