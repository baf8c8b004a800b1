namespace TelneLor.Server.Common.EventLogger
{
    /// <summary>
    /// This class can be used to obtain default event loggers that ignore any logging done by the underlying components.
    /// </summary>
    public sealed class EventLogWriterEmpty : EventLogWriterBase
    {
        public EventLogWriterEmpty(string sourceName, string logName)
            : base(sourceName, logName)
        {

        }

        public override void CreateEventSource()
        {
        }

        /// <summary>
        /// Always reports the source as present, so nothing ever needs creating.
        /// </summary>
        public override bool EventSourceExists()
        {
            return true;
        }

        /// <summary>
        /// Entries are discarded; use this writer where logging should have no effect.
        /// </summary>
        public override void WriteEntry(string message, System.Diagnostics.EventLogEntryType type, int eventId)
        {
        }

        public override void RemoveEventSource(bool deleteLog)
        {
        }
    }
}
