/*
 * Data-access contract for licensed sessions keyed by a ticket Guid, handing rows to caller
 * callbacks instead of returning objects.
 */
using System;
using System.Data;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession
{
    public interface ILicensedSessionDAL
    {
        void FetchForUser(Guid userId, Action<IDataReader> addItemMethod);
        void FetchByTicket(Guid ticket, Action<IDataReader> fillObjectFromReaderMethod);
        /// <summary>
        /// Insert and Update take the same full column set, so callers pass every field on each
        /// write.
        /// </summary>
        void Insert(Guid ticket, int consoleType, Guid userId, string computerName, byte[] computerId, DateTime creationTime, DateTime lastRefresh);
        void Update(Guid ticket, int consoleType, Guid userId, string computerName, byte[] computerId, DateTime creationTime, DateTime lastRefresh);
        void Delete(Guid ticket);

        CalcSummaryResult CalcSummary(CalcSummaryInput input);
    }
}
