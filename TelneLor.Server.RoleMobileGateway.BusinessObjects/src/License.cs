/*
 * A CSLA business object that exposes, through getters only, the gateway's license information for
 * product code DMG and its license status. GetLicense goes through DataPortal.Fetch, which runs
 * DataPortal_Fetch. That method builds an ExecutiveClientProxy, asks it for both values and loads
 * them into the registered properties. Any failure is logged, written to the event log as a
 * warning and rethrown as ApplicationException.
 */
using System;
using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
    [Serializable]
    [LicenseCheck("DMG", true, false, false, false, false)]
    public sealed class License : BusinessBase<License>
    {
        [NonSerialized]
        static readonly ISWLogger _log = new SWLogger();

        private static readonly PropertyInfo<LicenseInformation> LicenseInformationProp =
            RegisterProperty<LicenseInformation>(c => c.LicenseInformation);

        private static readonly PropertyInfo<LicenseStatus> LicenseStatusProp =
            RegisterProperty<LicenseStatus>(c => c.LicenseStatus);

        public LicenseInformation LicenseInformation
        {
            get { return GetProperty(LicenseInformationProp); }
        }

        public LicenseStatus LicenseStatus
        {
            get { return GetProperty(LicenseStatusProp); }
        }

        private License()
        {}

        public static License GetLicense()
        {
            return DataPortal.Fetch<License>();
        }

        /// <summary>
        /// The CSLA data portal calls this method. LoadProperty sets the values without running
        /// authorization or business rules.
        /// </summary>
        private void DataPortal_Fetch()
        {
            _log.Debug("Fetching license info from the Gateway.");

            try
            {
                var proxy = new ExecutiveClientProxy();
                var licenseInformation = proxy.GetLicenseInformation("DMG");
                var licenseStatus = proxy.GetLicenseStatus();

                LoadProperty(LicenseInformationProp, licenseInformation);
                LoadProperty(LicenseStatusProp, licenseStatus);
            }
            catch (Exception ex)
            {
                var msg =
                    string.Format("Error fetching gateway info from the Gateway. Exception: {0}", ex.Message);

                // The inner exception is formatted whole, not just its message, so its type and
                // stack trace reach the log.
                if (ex.InnerException != null)
                {
                    msg += string.Format(" Inner Exception: {0}", ex.InnerException);
                }

                _log.Error(msg);

                TelneLor.Server.Common.EventLogger.EventLogger.Instance.LogWarning(msg, TelneLor.Server.Common.EventLogger.EventLogger.EventId.StartExecutableFailed);

                throw new ApplicationException("Error fetching gateway info from the Gateway.", ex);
            }
        }
    }
}
