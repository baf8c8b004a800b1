/*
 * Gathers a read-only snapshot of Central Server status for display: license state per console
 * type, connected user and console counts, and the global host count. GetSummary goes through the
 * CSLA data portal, which runs DataPortal_Fetch. That method reads the license once and builds a
 * LicenseSummary for DRS and for MRC through LoadLicenseSummaryProperty. It then copies counts
 * from the licensed-session summary and the host-list summary. All values are set with
 * LoadProperty and have no setters. Any failure is logged, written to the event log as a warning
 * and rethrown, so the caller never gets a partly filled object.
 */
using System;
using System.ComponentModel;
using Csla;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Licensing;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable()]
    [LicenseCheck("DRSC")]
    [LicenseCheck("DMRCC")]
    public sealed class Summary : ReadOnlyBase<Summary>
    {
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();
        #region Properties

        public LicenseSummary DrsLicenseSummary
        {
            get { return GetProperty(DrsLicenseSummaryProp); }
        }
        private static readonly PropertyInfo<LicenseSummary> DrsLicenseSummaryProp =
            RegisterProperty<LicenseSummary>(instance => instance.DrsLicenseSummary);

        public LicenseSummary MrcLicenseSummary
        {
            get { return GetProperty(MrcLicenseSummaryProp); }
        }
        private static readonly PropertyInfo<LicenseSummary> MrcLicenseSummaryProp =
            RegisterProperty<LicenseSummary>(instance => instance.MrcLicenseSummary);

        public int ConnectedDrsUsersCount
        {
            get { return this.GetProperty<int>(ConnectedDrsUsersCountProp); }
        }
        private static readonly PropertyInfo<int> ConnectedDrsUsersCountProp =
            RegisterProperty<int>(instance => instance.ConnectedDrsUsersCount);

        public int ConnectedMrcUsersCount
        {
            get { return this.GetProperty<int>(ConnectedMrcUsersCountProp); }
        }
        private static readonly PropertyInfo<int> ConnectedMrcUsersCountProp =
            RegisterProperty<int>(instance => instance.ConnectedMrcUsersCount);

        public int ConnectedDrsConsolesCount
        {
            get { return this.GetProperty<int>(ConnectedDrsConsolesCountProp); }
        }
        private static readonly PropertyInfo<int> ConnectedDrsConsolesCountProp =
            RegisterProperty<int>(instance => instance.ConnectedDrsConsolesCount);

        public int ConnectedMrcConsolesCount
        {
            get { return this.GetProperty<int>(ConnectedMrcConsolesCountProp); }
        }
        private static readonly PropertyInfo<int> ConnectedMrcConsolesCountProp =
            RegisterProperty<int>(instance => instance.ConnectedMrcConsolesCount);

        public long GlobalHostsCount
        {
            get { return this.GetProperty<long>(GlobalHostsCountProp); }
        }
        private static readonly PropertyInfo<long> GlobalHostsCountProp =
            RegisterProperty<long>(instance => instance.GlobalHostsCount);
        #endregion

        #region Factory Methods

        private Summary()
        {
        }

        /// <summary>
        /// The private constructor makes this the only way to get an instance.
        /// </summary>
        public static Summary GetSummary()
        {
            var summary = DataPortal.Fetch<Summary>();
            return summary;
        }

        #endregion

        /// <summary>
        /// A plain serializable holder, not a CSLA object, so it can travel inside the Summary
        /// through the data portal. Its setters are internal, so code outside this assembly can
        /// only read it.
        /// </summary>
        [Serializable]
        public class LicenseSummary
        {
            /// <summary>
            /// False exactly when the status is LicenseNotFound. In that case LicenseSeatsCount and
            /// IsOtiEnabled stay null.
            /// </summary>
            public bool IsAvailable { get; internal set; }
            public bool? IsOtiEnabled { get; internal set; }
            public ulong? LicenseSeatsCount { get; internal set; }
            public int EnabledUsersCount { get; internal set; }
        }

        #region Data Access

        /// <summary>
        /// Builds one LicenseSummary and stores it in the given property. For example, with a found
        /// license whose MaxEnabledUsers is 25, LicenseSeatsCount becomes 25 and IsOtiEnabled is
        /// copied. With LicenseNotFound both stay null, but EnabledUsersCount is still counted.
        /// </summary>
        private void LoadLicenseSummaryProperty(PropertyInfo<LicenseSummary> prop, LicenseStatus licenseStatus, LicenseInformation licenseInfo,
            LicensedUser.UserLicenseType userLicenseType)
        {
            var licenseSummary = new LicenseSummary();
            licenseSummary.IsAvailable = (LicenseStatus.LicenseNotFound != licenseStatus);
            if (licenseSummary.IsAvailable)
            {
                licenseSummary.LicenseSeatsCount = licenseInfo.MaxEnabledUsers;
                licenseSummary.IsOtiEnabled = licenseInfo.IsOtiEnabled;
            }
            // Counted from the users for every status, so enabled users are reported even when no
            // license is found.
            licenseSummary.EnabledUsersCount = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly, userLicenseType);
            LoadProperty(prop, licenseSummary);
        }

        private void DataPortal_Fetch()
        {
            _log.DebugFormat("Fetching summary info from the Central Server.");
            try
            {
                // Read once so that the DRS and MRC summaries come from the same license object.
                var license = License.GetLicense();
                LoadLicenseSummaryProperty(DrsLicenseSummaryProp, license.LicenseStatusDRS, license.LicenseInformationDRS, LicensedUser.UserLicenseType.DRS);
                LoadLicenseSummaryProperty(MrcLicenseSummaryProp, license.LicenseStatusMRC, license.LicenseInformationMRC, LicensedUser.UserLicenseType.MRC);

                //Get licensed sessions info
                var licensedSessionsSummary = LicensedSessionList.GetSummary();
                // The four session counts are copied from one summary object, so they describe the
                // same moment.
                LoadProperty(ConnectedDrsUsersCountProp, licensedSessionsSummary.ConnectedDrsUsersCount);
                LoadProperty(ConnectedMrcUsersCountProp, licensedSessionsSummary.ConnectedMrcUsersCount);
                LoadProperty(ConnectedDrsConsolesCountProp, licensedSessionsSummary.ConnectedDrsConsolesCount);
                LoadProperty(ConnectedMrcConsolesCountProp, licensedSessionsSummary.ConnectedMrcConsolesCount);

                //Get host counts
                HostList.Summary hostListSummary = HostList.GetSummary();
                // Only the global host list's count is kept from the host summary.
                LoadProperty(GlobalHostsCountProp, hostListSummary.GlobalHostList.HostsCount);
                
            }
            catch (Exception ex)
            {
                // The log and event-log text includes the exception message and, when present, the
                // whole inner exception.
                string message = "Error fetching summary info from the Central Server. " +
                                    "Exception: " + ex.Message;
                if (ex.InnerException != null)
                {
                    message += " Inner Exception: " + ex.InnerException;
                }
                _log.Error(message);
                EventLogger.Instance.LogWarning(message, EventLogger.EventId.RCSSummaryFetchError);

                // Callers get a fixed message with the original exception as the inner exception,
                // not the detailed text that was logged.
                throw new ApplicationException("Error fetching summary info from the Central Server.", ex);
            }
        }


        #endregion

    }
}
