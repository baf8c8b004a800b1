/*
 * Authenticates a user name and password for the Mobile Gateway and fills the identity from the
 * matching licensed user. DataPortal_Fetch first resets every field to an empty, rejected state.
 * It then refuses to authenticate unless Role reports the gateway enabled. Only after
 * LicensedUser.Authenticate grants access does it load the user's details and the host name and
 * version. Success and failure are both written to the debug log and the event log.
 */
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using Csla;
using Csla.Data;
using Csla.Security;
using System.Reflection;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	[Serializable()]
	[AuthenticationSecurity]
	[LicenseCheck("DMG", checkLicenseState: true)]
	class Identity : IdentityBase
	{
		private static readonly ISWLogger log = new SWLogger();

		protected Identity()
		{ }

		protected override void DataPortal_Fetch(UsernameCriteria criteria)
		{
			// Start from a rejected, empty identity so the early return below and any failed login
			// leave InvalidCredentials and no user data behind.
			IsAdministrator = false;
			LastPasswordChange = DateTime.MinValue;
			LoginName = String.Empty;
			UserId = Guid.Empty;
			LoadProperty(HostNameProp, String.Empty);
			LoadProperty(ResultCodeProp, AuthenticationResultCode.InvalidCredentials);

			// A null or disabled role returns InvalidCredentials without checking the password. An
			// exception thrown while fetching the role is not caught here and escapes the fetch.
			Role role = Role.GetRole();
			if (role == null || !role.Enabled)
				return;

			AuthenticationResultCode result = LicensedUser.Authenticate(criteria.Username, criteria.Password);
			using (BypassPropertyChecks)
			{
				LoadProperty(ResultCodeProp, result);
				if (result == AuthenticationResultCode.AccessGranted)
				{
					LicensedUser user = LicensedUser.FindByLoginName(criteria.Username);

					IsAdministrator = user.Admin;
					RequiredPasswordChange = false;
					LastPasswordChange = user.PasswordLastModifiedUtc;
					LoginName = user.LoginName;
					UserId = user.UserId;

					LoadProperty(HostNameProp, System.Environment.MachineName);
					LoadProperty(HostVersionProp, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);

					// A correct password for a non-admin user still fills the identity fields, but
					// the result code becomes AccountIsNotAdministrator instead of AccessGranted.
					if (!user.Admin)
						LoadProperty(ResultCodeProp, AuthenticationResultCode.AccountIsNotAdministrator);

					string message = string.Format("Authenticate: Successfully authenticated UserName: '{0}', Type: '{1}'", LoginName, this.GetType().FullName);
					log.Info(message);
					EventLogger.Instance.LogInfo(message, EventLogger.EventId.IdentityAuthenticationSuccess);
				}
				else
				{
					string message = string.Format("Authenticate: Authentication of UserName '{0}' failed with error code '{1}' in Type '{2}'", criteria.Username, result, this.GetType().FullName);
					log.Warn(message);
					EventLogger.Instance.LogWarning(message, EventLogger.EventId.IdentityAuthenticationFailed);
				}
			}
		}
	}
}
