/*
 * Declares data access for sync sources: connection settings with the user name and password held
 * as byte arrays, a schedule, pending actions and the last sync status. Reads pass rows to a
 * SafeDataReader callback.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using System.Data.SqlClient;
using Csla.Data;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface ISyncSourceDAL
    {
        int AddAction(Guid sourceId, int action);
        int RemoveAction(Guid sourceId, int action);
        int SetNextSync(Guid sourceId, DateTime nextSync);

        int SetLastSyncStatus(Guid sourceId, int lastSyncStatusCode, string lastSyncStatusMessage);

        void GetAllSources(Action<SafeDataReader> consumeSingleEntityAction);

        void GetByID(Guid id, Action<SafeDataReader> consumeAction);

        int Delete(Guid id);

        /// <summary>
        /// Takes neither the next sync time nor an action; in this interface those change only
        /// through SetNextSync, AddAction and RemoveAction.
        /// </summary>
        int Update(Guid id, String name, String hostname, Int32 port, Int32 secureLayer, byte[] username, byte[] password, Int32 timeout, String baseDN, Boolean enable, Int32 syncPeriod, Int32 syncScheduleType, Int32 syncDaysOfWeek, Int32 syncTime);
        
        Boolean Create(Guid id, String name, String hostname, Int32 port, Int32 secureLayer, byte[] username, byte[] password, Int32 timeout, String baseDN, DateTime nextsync, Int32 syncScheduleType, Int32 syncDaysOfWeek, Int32 syncTime, Int32 syncPeriod, Int32 action);
    }
}
