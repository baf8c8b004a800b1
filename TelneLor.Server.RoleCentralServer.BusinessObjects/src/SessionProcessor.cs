/*
 * Ends client console sessions that the current license no longer covers. ClearUnlicensedSessions
 * gets a license from LicenseGetterDelegateFunc and passes it through GetActiveLicenseTypes, which
 * keeps only the requested DRS or MRC types that are present in it. From the types that remain it
 * then picks which sessions to release. It uses ReleaseLicensedSessions to release by console type
 * and ReleaseMRCConsolesLicensedSessionsForUserLicenseType to release MRC consoles by their user's
 * license type. Both helpers walk the current session list and log any exception instead of
 * throwing. A failure part-way through leaves earlier sessions released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleCentralServer.Common;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    public sealed class SessionProcessor : ISessionProcessor
    {
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Called once per ClearUnlicensedSessions to get the license. The constructor points it at
        /// License.GetLicense, and it is public and settable so another source can replace it.
        /// </summary>
        public Func<ILicense> LicenseGetterDelegateFunc { get; set; }

        public SessionProcessor()
        {
            this.LicenseGetterDelegateFunc = License.GetLicense;
        }

        /// <summary>
        /// Releases every current session whose console type is in the given collection. It stops
        /// at the first exception, which is logged and not rethrown.
        /// </summary>
        private void ReleaseLicensedSessions(ICollection<LicensedSession.EConsoleType> releaseConsoleTypes)
        {
            log.Debug("ReleaseLicensedSessions() called.");
            try
            {
                foreach (var licensedSession in LicensedSessionList.GetLicensedSessions())
                {
                    if (releaseConsoleTypes.Contains(licensedSession.ConsoleType))
                    {
                        licensedSession.ReleaseLicensedSession();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception thrown while releasing licensed sessions", ex);
            }
        }

        private void ReleaseMRCConsolesLicensedSessionsForUserLicenseType(LicensedUser.UserLicenseType userLicenseType)
        {
            log.DebugFormat("ReleaseMRCConsolesLicensedSessionsForUserLicenseType() called with [{0}].", userLicenseType);
            try
            {
                var liscensedUserList = LicensedUserList.GetLicensedUsers(LicensedUserList.SearchCriteriaEnum.Active);
                foreach (var licensedSession in LicensedSessionList.GetLicensedSessions())
                {
                    if (LicensedSession.EConsoleType.MRC == licensedSession.ConsoleType)
                    {
                        bool isUserLicenseTypeMrc;
                        // Matched only against active users, so a session whose user is missing or
                        // inactive counts as a match and is released below.
                        var licensedUser = liscensedUserList.FirstOrDefault(user => user.UserId == licensedSession.UserId);
                        if (null == licensedUser)
                        {
                            isUserLicenseTypeMrc = true;
                        }
                        else
                        {
                            isUserLicenseTypeMrc = licensedUser.LicenseType == userLicenseType;
                        }

                        if (isUserLicenseTypeMrc)
                        {
                            licensedSession.ReleaseLicensedSession();
                        }   
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception thrown while releasing MRC consoles sessions for given license users", ex);
            }
        }

        /// <summary>
        /// For each license type, Item1 reads its LicenseInformation from a license and Item2 reads
        /// its LicenseStatus. Types not listed here are ignored by GetActiveLicenseTypes.
        /// </summary>
        private static readonly IReadOnlyDictionary<LicensedUser.UserLicenseType, Tuple<Func<ILicense, LicenseInformation>, Func<ILicense, LicenseStatus>>> LicenseTypeToLicensePropertiesMap = 
            new Dictionary<LicensedUser.UserLicenseType, Tuple<Func<ILicense, LicenseInformation>, Func<ILicense, LicenseStatus>>>()
            {
                { LicensedUser.UserLicenseType.DRS, new Tuple<Func<ILicense, LicenseInformation>, Func<ILicense, LicenseStatus>>(x => x.LicenseInformationDRS, x => x.LicenseStatusDRS) },
                { LicensedUser.UserLicenseType.MRC, new Tuple<Func<ILicense,LicenseInformation>,Func<ILicense,LicenseStatus>>(x => x.LicenseInformationMRC, x => x.LicenseStatusMRC) }
            };

        /// <summary>
        /// Cases by active types: neither DRS nor MRC releases all DRS and MRC console sessions;
        /// only MRC releases DRS consoles plus MRC consoles of DRS-typed or unmatched users; only
        /// DRS releases MRC consoles of MRC-typed or unmatched users; both releases nothing.
        /// Requested types that the license lacks count as inactive.
        /// </summary>
        public void ClearUnlicensedSessions(IList<LicensedUser.UserLicenseType> targetLicenseTypes)
        {
            log.Debug("ClearUnlicensedSessions() called.");
            ICollection<LicensedUser.UserLicenseType> activeTargetLicenseTypes = GetActiveLicenseTypes(targetLicenseTypes);

            if (!activeTargetLicenseTypes.Contains(LicensedUser.UserLicenseType.DRS))
            {
                var releaseConsoleTypes = new List<LicensedSession.EConsoleType> { LicensedSession.EConsoleType.DRS };
                if (!activeTargetLicenseTypes.Contains(LicensedUser.UserLicenseType.MRC))
                {
                    releaseConsoleTypes.Add(LicensedSession.EConsoleType.MRC);
                }
                else
                {
                    // MRC consoles stay open for MRC-licensed users, but those used by
                    // DRS-licensed users lose their cover, since DRS is no longer active.
                    ReleaseMRCConsolesLicensedSessionsForUserLicenseType(LicensedUser.UserLicenseType.DRS);
                }
                this.ReleaseLicensedSessions(releaseConsoleTypes);
            }
            else if (!activeTargetLicenseTypes.Contains(LicensedUser.UserLicenseType.MRC))
            {
                ReleaseMRCConsolesLicensedSessionsForUserLicenseType(LicensedUser.UserLicenseType.MRC);
            }
        }

        /// <summary>
        /// A type is kept when it is in the map, its LicenseInformation is not null, and its status
        /// is not LicenseNotFound. For example, [DRS, MRC] with no MRC license found gives [DRS].
        /// Input order and duplicates carry through, and an empty input gives an empty list.
        /// </summary>
        private IList<LicensedUser.UserLicenseType> GetActiveLicenseTypes(IEnumerable<LicensedUser.UserLicenseType> targetLicenseTypes)
        {
            var filteredLicenseTypes = new List<LicensedUser.UserLicenseType>();
            var licenseTypesLog = new System.Text.StringBuilder();

            var license = this.LicenseGetterDelegateFunc();
            foreach (var targetLicenseType in targetLicenseTypes)
            {
                if (LicenseTypeToLicensePropertiesMap.ContainsKey(targetLicenseType))
                {
                    var licenseInfo = LicenseTypeToLicensePropertiesMap[targetLicenseType].Item1(license);
                    var licenseStatus = LicenseTypeToLicensePropertiesMap[targetLicenseType].Item2(license);
                    if (null != licenseInfo && LicenseStatus.LicenseNotFound != licenseStatus)
                    {
                        // Puts ", " only between entries so the debug line reads "DRS, MRC".
                        if (licenseTypesLog.Length != 0)
                        {
                            licenseTypesLog.Append(", ");
                        }
                        licenseTypesLog.Append(targetLicenseType);

                        filteredLicenseTypes.Add(targetLicenseType);
                    }
                }
            }
            log.DebugFormat("GetActiveLicenseTypes() using license types [{0}].", licenseTypesLog.ToString());

            return filteredLicenseTypes;
        }
    }
}
