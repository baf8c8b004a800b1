/*
 * Declares data access for host entries, each keyed by a Guid and placed under a parent Guid.
 * Writes take an IDbTransaction so callers can group several changes, while reads take an
 * IDbConnection and hand the rows to a callback instead of returning them.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using System.Data;
using System.Data.SqlClient;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface IHostEntryDAL
    {
        void Delete(IDbTransaction transaction, Guid hostEntryId);
        void GetByIdentity(IDbConnection connection, Guid hostEntryId, Action<IDataReader> consumeResults);
        void GetAll(IDbConnection connection, Action<IDataReader> consumeResults);
        /// <summary>
        /// unattendedId is nullable, so a host entry can be stored without an unattended link;
        /// Update takes the same set of values.
        /// </summary>
        void Insert(IDbTransaction transaction, Guid hostEntryId, Guid parentId, string hostName, string displayName, string ipAddress, int protocol, Guid? unattendedId);

        /// <summary>
        /// Modifies the properties of the existing host entry
        /// </summary>
        void Update(IDbTransaction transaction, Guid hostEntryId, Guid parentId, string hostName, string displayName, string ipAddress, int protocol, Guid? unattendedId);
        void Copy(IDbTransaction transaction, Guid hostEntryId, Guid parentId);
        void GetByParent(IDbConnection connection, Guid parentId, Action<IDataReader> consumeResults);
        /// <summary>
        /// Works on every entry under one parent, the write-side counterpart of GetByParent.
        /// </summary>
        void DeleteByParent(IDbTransaction transaction, Guid parentId);
    }
}
