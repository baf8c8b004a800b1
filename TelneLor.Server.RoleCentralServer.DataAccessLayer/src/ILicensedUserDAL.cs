/*
 * Declares data access for licensed users, found by login name, user id, SID, sync source or a
 * deleted-marking filter. Reads pass rows to a callback, some as IDataReader and some as Csla's
 * SafeDataReader. Most members take no connection, while Delete and Insert take an IDbTransaction
 * as their last argument so they can join a caller's transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;


using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.EventLogger;
using Csla.Data;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface ILicensedUserDAL
    {
        void GetByLoginName(string loginName, Action<IDataReader> consumeResults);
        /// <summary>
        /// Replaces the password as a hash and salt pair of byte arrays, the same pair Insert takes
        /// for a new user.
        /// </summary>
        bool ChangePassword(Guid userId, string loginName, byte[] hash, byte[] salt);
        void FetchByUserId(Guid userId, Action<IDataReader> consumeResults);
        void FetchByUserSID(string sid, Action<IDataReader> consumeResults);
        void FetchBySyncSourceID(Guid syncSourceId, Action<SafeDataReader> consumeResults);
        void FetchByFilter(int markAsDeleteCriteria, Action<SafeDataReader> consumeResults);
        int GetLicenseForUser(Guid id);
        int EnableUser(Guid userId, bool enable);
        int UpdateUser(Guid userId, string loginName,
            string fullName,
            DateTime lastModified,
             bool admin,
             int licenseType,
             string description, bool requiredPasswordChange, bool markedAsDeleted, DateTime? markedAsDeletedDate);
        bool Delete(Guid userId, IDbTransaction transaction);
        
        bool MarkAsDeleted(Guid userId);

        int AddSyncSource(Guid userId, Guid syncSourceId);

        bool RemoveSyncSource(Guid userId, Guid syncSourceId);

        /// <summary>
        /// Takes the sync source ids as a single string, while AddSyncSource and RemoveSyncSource
        /// link or unlink one Guid at a time.
        /// </summary>
        bool Insert(Guid userId,
            string loginName,
            string fullName,
            DateTime creationDateUTC,
            DateTime lastModifiedUTC,
            DateTime hashLastChangedUTC,
            bool isAdmin,
            int licenseType,
            bool enabled,
            string description,
            bool requiredPasswordChange,
            byte[] hash,
            byte[] salt,
            string sid,
            string syncSourceIDs,
            IDbTransaction transaction);
    }
}
