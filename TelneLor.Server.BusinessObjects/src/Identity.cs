/*
 * Defines CSLA identity objects that authenticate a caller either by a configured certificate
 * thumbprint or by validating an X509 client certificate. IdentityBase registers the managed
 * properties and, in its certificate fetch, resets them to a denied state. The concrete identities
 * then upgrade the result to AccessGranted with administrator rights when their check passes. Both
 * concrete classes carry AuthenticationSecurity, so CheckUserAuthorization stores their identity
 * without the usual ServerIdentity checks. The username fetch is declared abstract, but both
 * subclasses refuse it.
 */
using System;
using Csla;
using Csla.Security;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;

using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.Services;  // For Certificate Checking.
using TelneLor.Server.Common.Licensing;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Security;

namespace TelneLor.Server.BusinessObjects
{
    #region Identity Base

    [Serializable]
    public abstract class IdentityBase : BusinessBase<IdentityBase>
    {

        /// <summary>
        /// Each PropertyInfo is registered through a lambda, so CSLA binds it to the property of
        /// that name; the properties below must keep these names.
        /// </summary>
        protected static readonly PropertyInfo<AuthenticationResultCode> ResultCodeProp = RegisterProperty<AuthenticationResultCode>(c=>c.ResultCode);
        protected static readonly PropertyInfo<Guid> UserIdProp = RegisterProperty<Guid>(c => c.UserId);
        protected static readonly PropertyInfo<DateTime> LastPasswordChangeProp = RegisterProperty<DateTime>(c => c.LastPasswordChange);
        protected static readonly PropertyInfo<string> LoginNameProp = RegisterProperty<string>(c => c.LoginName);
        protected static readonly PropertyInfo<bool> IsAdministratorProp = RegisterProperty<bool>(c => c.IsAdministrator);
        protected static readonly PropertyInfo<bool> RequiredPasswordChangeProp = RegisterProperty<bool>(c => c.RequiredPasswordChange);
        protected static readonly PropertyInfo<string> HostNameProp = RegisterProperty<string>(c => c.HostName);
        protected static readonly PropertyInfo<Version> HostVersionProp = RegisterProperty<Version>(c => c.HostVersion);
        protected static readonly PropertyInfo<LicenseInformation> LicenseInfoProp = RegisterProperty<LicenseInformation>(c => c.LicenseInfo);
        
        /// <summary>
        /// ResultCode and LicenseInfo have no setter and are read without ThrowException, so they
        /// can only be filled through LoadProperty.
        /// </summary>
        public AuthenticationResultCode ResultCode
        {
            get { return GetProperty<AuthenticationResultCode>(ResultCodeProp); }
        }

        public Guid UserId
        {
            // ThrowException makes a read or write that authorization denies raise an exception
            // instead of returning quietly.
            get { return GetProperty<Guid>(UserIdProp, NoAccessBehavior.ThrowException); }
            set { SetProperty<Guid>(UserIdProp, value, NoAccessBehavior.ThrowException); }
        }

        public DateTime LastPasswordChange
        {
            get { return GetProperty<DateTime>(LastPasswordChangeProp, NoAccessBehavior.ThrowException); }
            set { SetProperty<DateTime>(LastPasswordChangeProp, value, NoAccessBehavior.ThrowException); }
        }

        public string LoginName
        {
            get { return GetProperty<string>(LoginNameProp, NoAccessBehavior.ThrowException); }
            set { SetProperty<string>(LoginNameProp, value, NoAccessBehavior.ThrowException); }
        }

        public bool IsAdministrator
        {
            get { return GetProperty<bool>(IsAdministratorProp, NoAccessBehavior.ThrowException); }
            set { SetProperty<bool>(IsAdministratorProp, value, NoAccessBehavior.ThrowException); }
        }

        public bool RequiredPasswordChange
        {
            get { return GetProperty<bool>(RequiredPasswordChangeProp, NoAccessBehavior.ThrowException); }
            set { SetProperty<bool>(RequiredPasswordChangeProp, value, NoAccessBehavior.ThrowException); }
        }

        /// <summary>
        /// HostName is read-only here; it has a value only if something loads it with LoadProperty.
        /// </summary>
        public string HostName
        {
            get { return GetProperty<string>(HostNameProp, NoAccessBehavior.ThrowException); }
        }

        public Version HostVersion
        {
            get { return GetProperty<Version>(HostVersionProp, NoAccessBehavior.ThrowException); }
        }

        public LicenseInformation LicenseInfo
        {
            get { return GetProperty<LicenseInformation>(LicenseInfoProp); }
        }

        /// <summary>
        /// This is the username/password path; each concrete identity in this file overrides it to
        /// throw NotSupportedException.
        /// </summary>
        protected abstract void DataPortal_Fetch(UsernameCriteria criteria);

        protected IdentityBase()
        { 

        }

        /// <summary>
        /// Puts the identity into a denied state: no admin, no forced password change, empty login,
        /// InvalidCredentials and no license. Subclasses call this first and overwrite it only on
        /// success, so any exit without success leaves access denied.
        /// </summary>
        protected virtual void DataPortal_Fetch(X509Certificate2 cert)
        {
            // BypassPropertyChecks lets these setters run without authorization and rule checks
            // during the fetch.
            using (BypassPropertyChecks)
            {
                IsAdministrator = false;
                RequiredPasswordChange = false; 
                LoginName = string.Empty;
                this.LoadProperty<AuthenticationResultCode>(ResultCodeProp, AuthenticationResultCode.InvalidCredentials);
                this.LoadProperty<LicenseInformation>(LicenseInfoProp, null);
            }
        }

        /// <summary>
        /// This is empty by default, so an identity that does not override it keeps its properties'
        /// existing values.
        /// </summary>
        protected virtual void DataPortal_Fetch(string certificateThumbprint)
        {
        }
    }

    #endregion

    #region Certificate Identity
    /// <summary>
    /// Authenticates a string thumbprint against the setting stored under
    /// CommonConstants.General_CertificateThumbprint.
    /// </summary>
    [Serializable]
    [AuthenticationSecurity]
    internal class CertificateIdentity : IdentityBase
    {
        private static readonly ISWLogger log = new SWLogger();

        protected CertificateIdentity()
        { 
            /* require use of factory method */
        }

        protected override void DataPortal_Fetch(UsernameCriteria criteria)
        {
            /* This operation is not supported. The criteria object
             * for this identity contains the certificate thumbprint; not the username/password. */
            throw new NotSupportedException();
        }

        protected override void DataPortal_Fetch(string certificateThumbprint)
        {
            // The denied defaults are set first, so a mismatch returns InvalidCredentials with an
            // empty login.
            IsAdministrator = false;
            LoginName = string.Empty;
            LoadProperty<AuthenticationResultCode>(ResultCodeProp, AuthenticationResultCode.InvalidCredentials);
            LoadProperty<LicenseInformation>(LicenseInfoProp, null);

            Setting s = Setting.GetSetting(CommonConstants.General_CertificateThumbprint);
            // string.Equals is exact, case-sensitive equality, so a thumbprint that differs only
            // in letter case fails.
            if (certificateThumbprint.Equals(s.Value))
            {
                using (BypassPropertyChecks)
                {
                    LoadProperty<AuthenticationResultCode>(ResultCodeProp, AuthenticationResultCode.AccessGranted);
                    // HostVersion becomes the version of the assembly containing this code.
                    LoadProperty<Version>(HostVersionProp, Assembly.GetExecutingAssembly().GetName().Version);
                    IsAdministrator = true;
                    // Every caller authenticated this way gets the same fixed login name and
                    // administrator rights.
                    LoginName = "InternalCertificateUser";

                    string messsage = string.Format("Authenticate: Successfully authenticated by Certificate: Type: '{0}'", GetType().FullName);
                    log.Info(messsage);
                    EventLogger.Instance.LogInfo(messsage, EventLogger.EventId.OtiAuthorize);
                }
            }
        }
    }
    #endregion

    #region Client Certificate Identity
    /// <summary>
    /// Authenticates by validating an X509 certificate with PairingX509CertificateValidator; the
    /// thumbprint and username paths throw.
    /// </summary>
    [Serializable]
    [AuthenticationSecurity]
    internal class ClientCertificateIdentity : IdentityBase
    {
        private static readonly ISWLogger log = new SWLogger();

        protected ClientCertificateIdentity()
        {
            /* require use of factory method */
        }

        protected override void DataPortal_Fetch(UsernameCriteria criteria)
        {
            /* This operation is not supported.*/
            throw new NotSupportedException();
        }

        protected override void DataPortal_Fetch(string certificateThumbprint)
        {
            /* This operation is not supported.*/
            throw new NotSupportedException();
        }

        protected override void DataPortal_Fetch(X509Certificate2 cert)
        {
            // The base call sets the denied defaults, so access is granted only if validation
            // returns without throwing.
            base.DataPortal_Fetch(cert); //Use base class functionality to set common properties

            var v = new PairingX509CertificateValidator();
            try
            {
                // If validation throws, the grant block below is skipped and control goes to the
                // catch.
                v.CheckCertificateValidity(cert);
                using (BypassPropertyChecks)
                {
                    LoadProperty<AuthenticationResultCode>(ResultCodeProp, AuthenticationResultCode.AccessGranted);
                    LoadProperty<Version>(HostVersionProp, Assembly.GetExecutingAssembly().GetName().Version);
                    IsAdministrator = true;
                    LoginName = "InternalCertificateUser";

                    string messsage = string.Format("Authenticate: Successfully authenticated by Certificate: Type: '{0}'", GetType().FullName);
                    log.Info(messsage);
                    EventLogger.Instance.LogInfo(messsage, EventLogger.EventId.OtiAuthorize);
                }
            }
            catch (Exception e)
            {
                // The failure is logged at info level with the exception message and is not
                // rethrown, so the caller sees InvalidCredentials rather than an exception.
                string messsage = 
                    string.Format("Authenticate: Authentication by Certificate failed: Type: '{0}', Details: {1}", 
                    GetType().FullName,
                    e.Message);

                log.Info(messsage);
                EventLogger.Instance.LogInfo(messsage, EventLogger.EventId.OtiAuthorize);
            }
        }
    }
    #endregion
}
