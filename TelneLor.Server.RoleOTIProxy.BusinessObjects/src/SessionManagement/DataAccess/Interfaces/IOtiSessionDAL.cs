/*
 * Data access contract for stored OTI sessions: single-row insert, update, delete and lookup, a
 * select that fills a caller-supplied OtiSessionList, and bulk variants for traffic updates and
 * deletes that report success as a bool.
 */
using System.Collections.Generic;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.DataAccess.Interfaces
{
    public interface IOtiSessionDAL
    {
        bool TryInsert(OtiSession otiSession);

        bool Delete(string sesssionId);

        void Update(OtiSession otiSession);

        void Select(OtiSessionList.SelectCriteria criteria, OtiSessionList sessionList);

        void SelectBySessionId(string sessionId, OtiSession session);

        bool TryUpdateTraffic(OtiSession session);

        bool TryUpdateTrafficBulked(IEnumerable<OtiSession> trafficData);

        bool TryDeleteSessionsBulked(IEnumerable<OtiSession> sessionsToDelete);
    }
}
