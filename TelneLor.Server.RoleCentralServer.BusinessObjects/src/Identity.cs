/*
 * Authenticates a login for the central server role and records the outcome on the identity. The
 * fetch first resets the identity's user properties and sets the result code to
 * InvalidCredentials. It stops with CentralServerIsNotEnabled when the role is missing or
 * disabled. Otherwise it authenticates through LicensedUser, by Windows SID or by user name and
 * password depending on the credentials. On success it copies the user's data onto the identity,
 * and every attempt is logged.
 */
using System;
using System.Reflection;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.AuthenticationHelpers;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using Csla;
using Csla.Security;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
	[Serializable]
    [AuthenticationSecurity]
    [LicenseCheck("DMRCC", true, atLeastOneFeatureRequired: false)]
    [LicenseCheck("DRSC", true, atLeastOneFeatureRequired: false)]
    internal class Identity : IdentityBase
    {
        /// <summary>
        /// Logger instance for <see cref="Identity"/> type.
        /// </summary>
        private static readonly ISWLogger log = new SWLogger();

        protected Identity() : base()
        { 
        }

        /// <summary>
        /// Fetches identity of the user to the <see cref="Identity"/>
        /// </summary>
        /// <param name="criteria"> Reflection search parameter </param>
        /// <remarks> initializes other properties also</remarks>
        protected override void DataPortal_Fetch(UsernameCriteria criteria)
        {
            // These defaults mean that an early return or a failed authentication leaves an
            // identity with no user, no administrator rights and InvalidCredentials.
            this.IsAdministrator = false;
            this.LastPasswordChange = DateTime.MinValue;
            this.LoginName = string.Empty;
            this.UserId = Guid.Empty;
            LoadProperty(HostNameProp, string.Empty);
            LoadProperty(ResultCodeProp, AuthenticationResultCode.InvalidCredentials);
            var role = Role.GetRole();
            // Both a null role and a disabled one end the fetch here, before any credentials are
            // checked.
            if (role == null || !role.Enabled)
            {
                LoadProperty(ResultCodeProp, AuthenticationResultCode.CentralServerIsNotEnabled);
                return;
            }

            var authType = WindowsAuthenticationHelper.IsCredentialsForWindowsAuthType(criteria.Username, criteria.Password);
            var sid = string.Empty;
            if (authType)
            {
                // We need to keep local variable about sid to prevent multiple generations of sid
                sid = WindowsAuthenticationHelper.GetSid();
            }

            var authResult = authType ? LicensedUser.Authenticate(sid) : LicensedUser.Authenticate(criteria.Username, criteria.Password);
            // The authentication outcome replaces the default code, and a successful login can
            // still be downgraded below.
            LoadProperty(ResultCodeProp, authResult.Code);
            // we have set robust scope here intentionaly because we should bypass any restrictions on property accessors.
            using (BypassPropertyChecks)
            {
                if (authResult.Code == AuthenticationResultCode.AccessGranted)
                {
                    // The user is looked up the same way it was authenticated: by SID for Windows
                    // credentials, by login name otherwise.
                    var usr = authType ? LicensedUser.GetLicensedUser(sid) : LicensedUser.FindByLoginName(criteria.Username);
                    this.IsAdministrator = usr.Admin;
                    // since it is authorizing from cmd-line skip user base password change
                    this.RequiredPasswordChange = !authType && usr.RequiredPasswordChange;
                    this.LastPasswordChange = usr.PasswordLastModifiedUtc;
                    this.LoginName = usr.LoginName;
                    this.UserId = usr.UserId;
                    LoadProperty(HostNameProp, Environment.MachineName);
                    LoadProperty(HostVersionProp, Assembly.GetExecutingAssembly().GetName().Version);
                    // A non-administrator keeps the loaded user data and is still logged as
                    // authenticated, but the code becomes AccountIsNotAdministrator, so
                    // AccessGranted is left only for administrators.
                    if (!usr.Admin)
                    {
                        LoadProperty(ResultCodeProp, AuthenticationResultCode.AccountIsNotAdministrator);
                    }

                    var loginMsg = $"Authenticate: Successfully authenticated UserName: [{this.LoginName}]";
                    log.Info(loginMsg);
                    EventLogger.Instance.LogInfo(loginMsg, EventLogger.EventId.Startup);
                }
                else
                {
                    // The failure message names the SID for Windows credentials and the user name
                    // otherwise; no user data is loaded, so the reset defaults remain.
                    var errorMsg = authType
                        ? $"Authenticate: Authentication with SID '{sid}' failed with error code '{authResult.Code}' in Type '{this.GetType().FullName}'"
                        : $"Authenticate: Authentication of UserName '{criteria.Username}' failed with error code '{authResult.Code}' in Type '{this.GetType().FullName}'";
                    log.Warn(errorMsg);
                    EventLogger.Instance.LogWarning(errorMsg, EventLogger.EventId.Startup);
                }
            }
        }
    }
}
