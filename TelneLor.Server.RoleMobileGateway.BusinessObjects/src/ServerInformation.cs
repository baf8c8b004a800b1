/*
 * Collects the Mobile Gateway's status for display. It reports whether the gateway process is
 * running and what state the centralized-server link is in. DataPortal_Fetch probes each in its
 * own try block. A running-state failure is logged and falls back to false. A centralized-link
 * failure is mapped to a specific enum value or rethrown. The object is read-only, and its values
 * reflect the moment GetServerInformation was called.
 */
using System;
using Csla;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using System.Security;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	[Serializable()]
	public class ServerInformation : BusinessBase<ServerInformation>
	{
		#region Members
		
		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>
		/// Up is set only when the link opens cleanly. Each of the other values is chosen from the
		/// exception type that opening the link throws.
		/// </summary>
		public enum CentralizedModeEnum
		{
			NotConfigured,
			LicenseNotFound,
			LicenseExceeded,
			VersionMismatch,
			Down,
			Up
		}		
		#endregion

		#region Business Methods

		private static readonly PropertyInfo<CentralizedModeEnum> CentralizedModeProp = RegisterProperty<CentralizedModeEnum>(c => c.CentralizedMode);
		public CentralizedModeEnum CentralizedMode
		{
			get { return GetProperty(CentralizedModeProp); }
		}

		/// <summary>Gets value that indicates if the Mobile Gateway was running when GetServerInformation was last called.</summary>
		private static readonly PropertyInfo<bool> IsRunningProp = RegisterProperty<bool>(c => c.IsRunning);
		public bool IsRunning
		{
			get
			{
				return GetProperty(IsRunningProp);
			}
		}		
		#endregion

		#region Factory Methods
		
		private ServerInformation()
		{ }

		public static ServerInformation GetServerInformation()
		{
			return DataPortal.Fetch<ServerInformation>();
		}

		#endregion


		#region Data Access

		private void DataPortal_Fetch()
		{
			_log.DebugFormat("Fetching server info for the Mobile Gateway.");

			// The default is false, so if the proxy call throws, IsRunning stays false and the
			// error is only logged, not rethrown.
			LoadProperty(IsRunningProp, false);
			try
			{
				ExecutiveClientProxy ecp = new ExecutiveClientProxy();
				LoadProperty(IsRunningProp, ecp.IsRoleRunning());
			}
			catch (Exception ex)
			{
				string reason = "Error occured during getting running state of Mobile Gateway.";
				_log.Error(reason, ex);
			}

			try
			{
				// Building and disposing a CentralServerForwared is the probe. If neither step
				// throws, the mode is Up. If either throws, the catch blocks below replace it with
				// the matching state.
				using (new CentralServerForwared())
				{
					LoadProperty(CentralizedModeProp, CentralizedModeEnum.Up);
				}
			}
			catch (CentralServerForwared.CentralizedDownException)
			{
				LoadProperty(CentralizedModeProp, CentralizedModeEnum.Down);
			}
			catch (CentralServerForwared.CentralizedNotConfiguredException)
			{
				LoadProperty(CentralizedModeProp, CentralizedModeEnum.NotConfigured);
			}
			catch (LicenseNotFoundException)
			{
				LoadProperty(CentralizedModeProp, CentralizedModeEnum.LicenseNotFound);
			}
			catch (UsersCountExceededLicenseException)
			{
				LoadProperty(CentralizedModeProp, CentralizedModeEnum.LicenseExceeded);
			}
			catch (CentralServerForwared.VersionNotSupportedException)
			{
				LoadProperty(CentralizedModeProp, CentralizedModeEnum.VersionMismatch);
			}
			catch (Exception ex)
			{
				string reason = "Exception occured during getting mobile gateway server information.";
				_log.Error(reason, ex);
				throw new ApplicationException(reason, ex);
			}
		}
		#endregion
	}
}
