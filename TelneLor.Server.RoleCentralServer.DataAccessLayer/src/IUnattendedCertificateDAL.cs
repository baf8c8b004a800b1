/*
 * Declares storage of certificate bytes by Guid and integer type, implemented by
 * UnattendedCertificateDAL below; reads pass rows to a SafeDataReader callback and the writes
 * report whether exactly one row changed.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using System.Data.SqlClient;
using Csla.Data;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    public interface IUnattendedCertificateDAL
    {
        Boolean Create(Guid id, int certificateType, byte[] certificateBytes);

        void GetAll(Action<SafeDataReader> consumeAction);

        void GetById(Guid id, Action<SafeDataReader> consumeAction);

        void GetByType(int certificateType, Action<SafeDataReader> consumeAction);

        Boolean Update(Guid id, int certificateType, byte[] certificateBytes);

        Boolean Delete(Guid id);
    }
}
