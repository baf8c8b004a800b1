/*
 * Declares data access for host lists, whose rows carry a parent Guid, a folder name, a list type
 * and an owner. As with host entries, changes take an IDbTransaction and reads take an
 * IDbConnection with a callback, while HostListRootId_Fetch, HostList_InsertValidation and
 * HostList_GetChildrenIds return their values directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface IHostListsDAL
    {
        /// <summary>
        /// Delivers its results as three dictionaries keyed by Guid, one of strings and two of
        /// ints, rather than as a reader.
        /// </summary>
        void HostFolderList_Fetch(IDbConnection connection, Guid parentId, Action<Dictionary<Guid, string>, Dictionary<Guid, int>, Dictionary<Guid, int>> readerMethod);

        void HostListRoot_Fetch(IDbConnection connection, int listType, Guid owner, Action<IDataReader> readerMethod);

        Guid HostListRootId_Fetch(IDbConnection connection, int listType, Guid owner);

        void HostListAll_Fetch(IDbConnection connection, Action<IDataReader> readerMethod);

        void HostList_Fetch(IDbConnection connection, Guid id, Action<IDataReader> readerMethod);

        void HostList_Update(IDbTransaction transaction, Guid id, Guid parentId, string folderName, int listType, Guid owner);

        bool HostList_InsertValidation(IDbConnection connection, int type, Guid owner);

        void HostList_Insert(IDbTransaction transaction, Guid id, Guid parentId, string folderName, int listType, Guid owner);

        void HostList_Delete(IDbTransaction transaction, Guid id);

        IEnumerable<Guid> HostList_GetChildrenIds(IDbConnection connection, Guid parentId);

        /// <summary>
        /// The only member here taking neither a connection nor a transaction.
        /// </summary>
        int GetHostsCount(Guid userId);
    }
}
