/*
 * Builds a read-only list of every active gateway session. The list is filled from one
 * ExecutiveClientProxy.GetSessionInfoList call, and each SessionInfo is wrapped in a Session. Any
 * failure is logged to both logs and rethrown as an ApplicationException, so callers never receive
 * a partial list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using Csla;
using Csla.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.Common;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	[Serializable()]
	[LicenseCheck("DMG")]
	public sealed class SessionList : ReadOnlyListBase<SessionList, Session>
	{
		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>Returns a collection of all the existing sessions.</summary>
		/// <returns></returns>
		public static SessionList GetSessions()
		{
			SessionList result = DataPortal.Fetch<SessionList>();
			return result;
		}

		#region Constructor

		/// <summary>Ctor marked as private to force using the factory methods.</summary>
		private SessionList()
		{ }

		#endregion

		#region Server-Side code

		private void DataPortal_Fetch()
		{
			_log.DebugFormat("Fetching list of all active sessions list from the Gateway.");
			try
			{
				ExecutiveClientProxy proxy = new ExecutiveClientProxy();
				ICollection<SessionInfo> collectionOfSessionInfo = proxy.GetSessionInfoList();
				
				// Add is refused while the list is read-only, so the flag is lifted only for the
				// loop. The finally block sets it back on both success and failure.
				IsReadOnly = false;
				foreach(var sessionInfo in collectionOfSessionInfo)
				{
					// Each Session copies its SessionInfo through the constructor and needs no
					// further fetch. An empty collection yields an empty list.
					Session session = new Session(sessionInfo);
					Add(session);
				}
			}
			catch (Exception ex)
			{
				string reason = string.Format("Error fetching active sessions list from the Gateway.");
				string sExcp = reason + " Exception: " + ex.Message;
				if (ex.InnerException != null)
					sExcp += " Inner Exception: " + ex.InnerException;

				_log.Error(sExcp);
				EventLogger.Instance.LogWarning(sExcp, EventLogger.EventId.MobileClientSessionGetFailed);
				throw new ApplicationException(reason, ex);
			}
			finally
			{
				IsReadOnly = true;
			}
		}

		#endregion
	}
}
