/*
 * Reports whether the Mobile Gateway role is enabled. It asks ExecutiveClientProxy once per fetch
 * and exposes the answer as a read-only Enabled flag. Identity uses this flag to decide whether
 * login is allowed.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using Csla;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	[Serializable()]
	[LicenseCheck("DMG", checkLicenseState: true)]
	public sealed class Role : BusinessBase<Role>
	{
		#region Members

		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();
		/// <summary>
		/// A new random Guid is set in the constructor. Its only use is as the ToString text, so
		/// two fetched roles never print alike.
		/// </summary>
		private Guid _id = Guid.Empty;

		#endregion

		#region Business Methods

		private static readonly PropertyInfo<bool> EnabledProp = RegisterProperty<bool>(c => c.Enabled);
		public bool Enabled
		{
			get { return GetProperty(EnabledProp); }
		}

		public override string ToString()
		{
			return _id.ToString();
		}

		#endregion

		#region Factory Methods

		private Role()
		{
			_id = Guid.NewGuid();
		}

		public static Role GetRole()
		{
			Role
				result = DataPortal.Fetch<Role>();
			return result;
		}

		#endregion

		#region Server-Side Code

		private void DataPortal_Fetch()
		{
			_log.Debug("Fetching availability of Mobile Gateway.");

			try
			{
				ExecutiveClientProxy proxy = new ExecutiveClientProxy();
				// A proxy failure is logged and rethrown as an ApplicationException rather than
				// treated as disabled, so callers see an error and not a false Enabled.
				LoadProperty(EnabledProp, proxy.IsRoleEnabled());
			}
			catch (Exception ex)
			{
				string reason = "Error fetching availability of Mobile Gateway.";
				string sExcp = reason + " Exception: " + ex.Message;
				if (ex.InnerException != null)
					sExcp += " Inner Exception: " + ex.InnerException;

				_log.Error(sExcp);
				EventLogger.Instance.LogWarning(sExcp, EventLogger.EventId.RoleAvailabilityGetFailed);
				throw new ApplicationException(reason, ex);
			}
		}

		#endregion
	}
}
