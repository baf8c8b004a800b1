/*
 * Declares creating, fetching and deleting an approval ticket by its Guid alone, with reads passed
 * to a SafeDataReader callback.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using Csla.Data;
using System.Data.SqlClient;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface IUnattendedAgentApprovalTicketDAL
    {
        Boolean Create(Guid id);
        
        void GetById(Guid id, Action<SafeDataReader> consumeAction);
        
        Boolean Delete(Guid id);
    }
}
