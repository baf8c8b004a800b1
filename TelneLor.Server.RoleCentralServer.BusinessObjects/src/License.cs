using System;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.Common;
using Csla;
using System.Security.Cryptography;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// Business object for Central Server role license check and operations.
    /// </summary>
    [Serializable]
    [LicenseCheck("DMRCC", true, false, false, false, false)]
    [LicenseCheck("DRSC", true, false, false, false, false)]
    public sealed class License : BusinessBase<License>, ILicense
    {
        #region Fields

        /// <summary>
        /// Static and NonSerialized, so the logger is not carried along when the object is
        /// serialized through the data portal.
        /// </summary>
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Null-able License information - DRS license. Null is returned when no Remote System Access license is available.
        /// </summary>
        private static readonly PropertyInfo<LicenseInformation> LicenseInformationDRSProp 
            = RegisterProperty<LicenseInformation>(c => c.LicenseInformationDRS);
 
        /// <summary>
        /// License status - DRS license.
        /// </summary>
        private static readonly PropertyInfo<LicenseStatus>
            LicenseStatusDRSProp = RegisterProperty<LicenseStatus>(c => c.LicenseStatusDRS);

        /// <summary>
        /// Null-able License information - MRC license. Null is returned when no Monitoring and Alerting license is available.
        /// </summary>
        private static readonly Csla.PropertyInfo<LicenseInformation>
            LicenseInformationMRCProp = RegisterProperty<LicenseInformation>(c => c.LicenseInformationMRC);
 
        /// <summary>
        /// License status - MRC license.
        /// </summary>
        private static readonly Csla.PropertyInfo<LicenseStatus>
            LicenseStatusMRCProp = RegisterProperty<LicenseStatus>(c => c.LicenseStatusMRC);
        #endregion

        #region Properties

        /// <summary>
        /// Null-able License information - DRS license. Null is returned when no Remote System Access license is available.
        /// </summary>
        public TelneLor.Server.Common.Licensing.LicenseInformation LicenseInformationDRS
        {
            get { return GetProperty(LicenseInformationDRSProp); }
        }

        /// <summary>
        /// License status - DRS license.
        /// </summary>
        public LicenseStatus LicenseStatusDRS
        {
            get { return GetProperty(LicenseStatusDRSProp); }
        }

        /// <summary>
        /// Null-able License information - MRC license. Null is returned when no Monitoring and Alerting is available.
        /// </summary>
        public TelneLor.Server.Common.Licensing.LicenseInformation LicenseInformationMRC
        {
            get { return GetProperty(LicenseInformationMRCProp); }
        }

        /// <summary>
        /// License status - MRC license.
        /// </summary>
        public LicenseStatus LicenseStatusMRC
        {
            get { return GetProperty(LicenseStatusMRCProp); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// License instances are not to be directly constructed by the Business user
        /// </summary>
        /// <remarks>Instance must be created through datal layer</remarks>
        private License() {}

        #endregion

        #region Factory

        /// <summary>
        /// Creates a new instance of License
        /// </summary>
        public static License GetLicense()
        {
            // The data portal calls DataPortal_Fetch, so every instance holds values fetched from
            // the Central Server at the time of the call.
            License retVal= DataPortal.Fetch<License>();
            return retVal;
        }

        /// <summary>
        /// Gets the available remote licenses count.
        /// </summary>
        /// <param name="licenseType">Indicates DRS or MRC license</param>
        /// <returns></returns>
        public ulong GetAvailableLicensesCount(LicensedUser.UserLicenseType licenseType)
        {
            _log.InfoFormat("RoleCentralServer: Getting number of available licenses of {0} type.", licenseType);

            // Only enabled users count against the limit; disabled users do not use up a license.
            var enabledUsers = (ulong)LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly, licenseType);
            ulong totalAllowedUsers = 0;


            if (licenseType == LicensedUser.UserLicenseType.DRS)
            {
                // No DRS license information means no users may be enabled, so the allowed total
                // stays 0 and the method returns 0.
                totalAllowedUsers = LicenseInformationDRS == null ? 0 : LicenseInformationDRS.MaxEnabledUsers;
            }
            else if (licenseType == LicensedUser.UserLicenseType.MRC)
            {
                // Any license type other than DRS or MRC also leaves the allowed total at 0, so
                // the method reports no free licenses for it.
                totalAllowedUsers = LicenseInformationMRC == null ? 0 : LicenseInformationMRC.MaxEnabledUsers;
            }

            _log.InfoFormat("RoleCentralServer: {0} of total {1} licenses are enabled already.", enabledUsers, totalAllowedUsers);

            // Unsigned subtraction would wrap to a huge value if more users are enabled than
            // allowed, so the result is clamped at zero. Example: 12 enabled against a maximum of
            // 10 returns 0, not 2^64 - 2.
            if (totalAllowedUsers <= enabledUsers)
                return 0;
            else
                return totalAllowedUsers - enabledUsers;
        }
        #endregion

        #region Fetch

        /// <summary>
        /// Called by the data portal, not directly. Each call asks the remote server for the
        /// license information and status of both license types.
        /// </summary>
        private void DataPortal_Fetch()
        {
            _log.DebugFormat("Fetching license information from the Central Server.");

            try
            {
                var proxy = new ExecutiveClientProxy();
                
                // DRSC and DMRCC are the same codes named in the LicenseCheck attributes on this
                // class, so these keys have to match them.
                var remoteLicDRS = proxy.GetLicenseInformation("DRSC");
                var remoteLicMRC = proxy.GetLicenseInformation("DMRCC");
                var statusDRS = proxy.GetLicenseStatus("DRSC");
                var statusMRC = proxy.GetLicenseStatus("DMRCC");

                // Properties are loaded only after all four remote calls succeed, so a failure
                // part way through never leaves a half-filled object.
                LoadProperty(LicenseInformationDRSProp, remoteLicDRS);
                LoadProperty(LicenseInformationMRCProp, remoteLicMRC);
                LoadProperty(LicenseStatusDRSProp, statusDRS);
                LoadProperty(LicenseStatusMRCProp, statusMRC);
            }
            catch (Exception e)
            {
                var sb = new StringBuilder("Error fetching license information from the Central Server.");
                sb.AppendFormat("Exception: {0}", e.Message);
                if(e.InnerException != null)
                {
                    // The whole inner exception is appended, not just its message, so the nested
                    // stack trace shows up in the log text.
                    sb.AppendFormat(" Inner Exception: {0}", e.InnerException);
                }
                _log.Error(sb.ToString());
                // The event log gets this as a warning under the license-load failure id, while
                // the application log records it as an error.
                EventLogger.Instance.LogWarning(sb.ToString(), EventLogger.EventId.LicenseManager_LicenseLoadFailure);
                // The original exception is kept as the inner exception so callers still get the
                // remote failure, after it has been written to both logs.
                throw new ApplicationException("Error fetching license information from the Central Server.", e);
            }
            
        }

        #endregion

    }
}
