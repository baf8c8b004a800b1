using System.Diagnostics;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// Writes entries to the server's event log under its own source.
    /// </summary>
    public interface IEventLogWriter
    {
        string SourceName { get; }

        string LogName { get; }

        void CreateEventSource();

        bool EventSourceExists();

        void WriteEntry(string message, EventLogEntryType type, int eventId);

        void RemoveEventSource(bool deleteLog);
    }
}
