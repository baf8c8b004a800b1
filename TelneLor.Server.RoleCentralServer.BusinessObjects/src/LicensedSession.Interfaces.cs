/*
 * Declares a read-only view of a licensed console session, with refresh and release operations. It
 * also declares a processor that clears sessions whose users hold given license types. The
 * processor obtains the current license through a settable delegate.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using TelneLor.Server.Common;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.Common;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    public interface ILicensedSession
    {
        byte[] ComputerId { get; }
        string ComputerName { get; }
        LicensedSession.EConsoleType ConsoleType { get; }
        DateTime CreationTime { get; }
        DateTime LastRefresh { get; }
        /// <summary>
        /// Returns a LicensedSession object rather than updating in place through the interface.
        /// </summary>
        LicensedSession RefreshLicensedSession();
        void ReleaseLicensedSession();
        Guid Ticket { get; }
        string ToString();
        Guid UserId { get; }
    }

    public interface ISessionProcessor
    {
        void ClearUnlicensedSessions(IList<LicensedUser.UserLicenseType> targetLicenseTypes);
        /// <summary>
        /// The caller must assign this before the processor can reach the current license.
        /// </summary>
        Func<ILicense> LicenseGetterDelegateFunc { get; set; }
    }
}
