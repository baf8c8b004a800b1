/*
 * Declares data access for unattended agents, implemented by UnattendedAgentDAL below, including
 * soft deletion and recording last-seen and last-session details.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using Csla.Data;
using System.Data.SqlClient;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface IUnattendedAgentDAL
    {
        Boolean Create(Guid id, string computerName, Int32 status);
        
        void GetById(Guid id, Action<SafeDataReader> consumeAction);
        
        Boolean Update(Guid id, String computerName, Int32 status, Guid? certificateId, string certificateThumbprint);
        
        Boolean Delete(Guid id);
        
        /// <summary>
        /// A null status lists every agent not marked as deleted; CountAllByStatus takes the same
        /// filter and counts those rows.
        /// </summary>
        void GetAllByStatus(Int32? status, Action<SafeDataReader> consumeSingleEntityAction);
        
        Int32 CountAllByStatus(Int32? status);
        
        Boolean MarkAsDeleted(Guid id);
        
        void GetAllMarkedAsDeleted(Action<SafeDataReader> consumeSingleEntityAction);

        Boolean SetLastSeenDate(Guid id, DateTime dateTime);

        Boolean SetLastInSession(Guid id, DateTime dateTime, string techName, string userName);
    }
}
