/*
 * Exposes role-level operations of the central server through a MarshalByRefObject, so callers in
 * another application domain work on this instance by reference. Scheduling and role-state calls
 * go to the ExecutiveSubSystems service, and stopping a synchronization goes to
 * SourceSynchronizer. License status is worked out from the license data together with the count
 * of enabled users.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Executive;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.Common;
using System;


namespace TelneLor.Server.RoleCentralServer.Executive
{
    public class Executive : MarshalByRefObject, IExecutive
    {
        private static readonly ISWLogger _log = new SWLogger();

        public Executive()
        {
            _log.Debug("ctor called");
        }

        public void SetSyncSchedulerEvent()
        {
            ExecutiveSubSystems es = ServiceProvider.Instance.GetService<ExecutiveSubSystems>();
            es.SetSyncSchedulerEvent();
        }

        public void StopSynchronization(Guid sourceId)
        {
            SourceSynchronizer.StopSynchronization(sourceId);
        }

        public bool IsRoleEnabled()
        {
            IExecutiveSubSystems es = ServiceProvider.Instance.GetService<ExecutiveSubSystems>();
            return es.Enabled;
        }

        public bool IsRoleRunning()
        {
            IExecutiveSubSystems es = ServiceProvider.Instance.GetService<ExecutiveSubSystems>();
            return es.IsRunning;
        }

        public LicenseInformation GetLicenseInformation(string productCode)
        {
            _log.Debug("GetLicenseInformation called");
            return LicensingManager.Instance.GetLicenseInformation(productCode);
        }

        /// <summary>
        /// Compares the enabled-user count for the product's license type with the licensed
        /// maximum. For example, with a maximum of 10, exactly 10 users give UsersCountAtMaximum,
        /// 12 give UsersCountExceeded and 9 give UsersCountInLimit.
        /// </summary>
        public LicenseStatus GetLicenseStatus(string productCode)
        {
            _log.Debug("GetLicenseStatus called");

            LicenseInformation licInfo = GetLicenseInformation(productCode);
            // A null result from the licensing manager means no license exists for this product
            // code, so no user count is taken.
            if (licInfo == null)
            {
                _log.Debug("License not found.");
                return LicenseStatus.LicenseNotFound;
            }

            int maxEnabledUsers = Convert.ToInt32(licInfo.MaxEnabledUsers);
            _log.DebugFormat("MaxEnabledUsers {0}", maxEnabledUsers);
            // Only the product code DMRCC counts MRC-licensed users; every other code counts DRS
            // users.
            int enabledUsers = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly, productCode.Equals("DMRCC") ? LicensedUser.UserLicenseType.MRC : LicensedUser.UserLicenseType.DRS);
            if (enabledUsers == maxEnabledUsers)
                return LicenseStatus.UsersCountAtMaximum;
            else if (enabledUsers > maxEnabledUsers)
                return LicenseStatus.UsersCountExceeded;
            else
                return LicenseStatus.UsersCountInLimit;
        }
    }
}
