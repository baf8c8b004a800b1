/*
 * Authenticates the internal mobile gateway by client certificate only; the username and
 * thumbprint fetches throw NotSupportedException. After the base certificate fetch, the
 * certificate's thumbprint is compared with the stored client-certificate setting. Only on a match
 * is the licence checked and the identity granted access as an administrator under a fixed login
 * name.
 */
using System;
using System.Data.Common;
using Csla;
using Csla.Server;
using Csla.Security;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Strings;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;

using System.Security.Cryptography.X509Certificates;
using System.Reflection;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// Identity of the internal mobile gateway user.
    /// Extends IdentityBase
    /// </summary>
    [Serializable()]
    [AuthenticationSecurity]
    internal class MobileGatewayIdentity : IdentityBase
    {
        private static readonly ISWLogger log = new SWLogger();

        #region creation methods
        protected MobileGatewayIdentity()
            : base()
        {
        }
        #endregion

        #region Data Access

        protected override void DataPortal_Fetch(UsernameCriteria criteria)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// On a thumbprint mismatch nothing further is loaded here, so the identity keeps whatever
        /// the base fetch set.
        /// </summary>
        protected override void DataPortal_Fetch(X509Certificate2 cert)
        {

            base.DataPortal_Fetch(cert);
            //Varify that the Server Common - Client Certificate equals our current Cert
            Setting setting = Setting.GetSetting(CommonConstants.General_ClientCertThumbprint);

            // String.Equals is ordinal and case-sensitive, so the stored setting must match the
            // certificate's thumbprint text exactly.
            if (cert.Thumbprint.Equals(setting.Value))
            {
                //Check The License to Determin What types are available any licensing
                License license = License.GetLicense();

                // Only a missing DRS licence or an exceeded DRS user count stops authentication;
                // any other DRS licence status lets it through.
                if (license.LicenseStatusDRS == LicenseStatus.LicenseNotFound)
                {
                    throw new LicenseNotFoundException();
                }

                //Check to see if we Exceed our license
                if (license.LicenseStatusDRS == LicenseStatus.UsersCountExceeded)
                {
                    throw new UsersCountExceededLicenseException();
                }

                // BypassPropertyChecks lets the identity load its own properties without applying
                // the per-property authorization rules.
                using (BypassPropertyChecks)
                {
                    LoadProperty(ResultCodeProp, AuthenticationResultCode.AccessGranted);
                    LoadProperty(HostVersionProp, Assembly.GetExecutingAssembly().GetName().Version);
                    LoadProperty(LicenseInfoProp, license.LicenseInformationDRS);
                    this.IsAdministrator = true;
                    this.LoginName = "InternalMobileGatewayUser";
                    
                    string msg = string.Format("Authenticate: Successfully authenticated Mobile Gateway user: Type: '{0}'", GetType().FullName);
                    log.Info(msg);
                    EventLogger.Instance.LogInfo(msg, EventLogger.EventId.AuthSuccessful);
                }
            }
        }

        protected override void DataPortal_Fetch(string certificateThumbprint)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
