/*
 * Declares create, read, update and delete for sync groups, each with a Guid id, a sync source, an
 * LDAP group id, a name and a license type; reads pass rows to a SafeDataReader callback.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using System.Data.SqlClient;
using Csla.Data;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface ISyncGroupDAL
    {
        Boolean Create(Guid id, Guid syncSourceId, Guid groupLdapId, string name, int licenseType);

        void GetById(Guid id, Action<SafeDataReader> consumeAction);

        void GetSyncGroupsBySourceId(Guid id, Action<SafeDataReader> consumeSingleEntityAction);

        int Update(Guid id, String name, Int32 licenseType);

        int Delete(Guid id);
    }
}
