/*
 * Describes a synchronisation source: how to connect to it (host, port, secure layer, credentials,
 * timeout, base DN), whether it is enabled, its schedule, and the outcome of its latest run.
 * NextSync always holds a value, while LastSync is nullable, and Action carries a pending
 * operation on the source.
 */
using System;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    public interface ISyncSource
    {
        Guid ID { get; set; }
        string Name { get; set; }
        string Hostname { get; set; }
        int Port { get; set; }
        SyncSource.SecureLayerType SecureLayer { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        int TimeOut { get; set; }
        string BaseDN { get; set; }
        bool Enabled { get; set; }
        DateTime NextSync { get; set; }
        DateTime? LastSync { get; set; }
        SyncSource.SyncScheduleType ScheduledSyncType { get; set; }
        SyncSource.SyncDaysOfWeekType SyncDaysOfWeek { get; set; }
        int SyncTime { get; set; }
        int SyncPeriod { get; set; }
        string LastSyncStateMessage { get; set; }
        SyncSource.LastSyncStatusCode LastSyncStatus { get; set; }
        SyncSource.SourceActions Action { get; set; }
    }
}
