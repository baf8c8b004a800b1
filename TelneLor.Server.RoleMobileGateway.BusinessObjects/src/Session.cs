/*
 * Represents one live Mobile Gateway session as a read-only snapshot of its user, client IP,
 * target agent, timestamps and byte counters. The snapshot is copied from a SessionInfo obtained
 * through ExecutiveClientProxy. A session is built either directly from a SessionInfo, as
 * SessionList does, or by GetSession, which fetches it by Guid. GetSession returns null when the
 * gateway does not know the Guid. TerminateSession runs a secured command that only administrators
 * may complete, and reports whether the gateway found and ended the session.
 */
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.Common;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using Csla;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	[Serializable()]
	[LicenseCheck("DMG")]
	public sealed class Session : BusinessBase<Session>
	{
		#region Members

		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>The identifier of the gateway's session.</summary>
		private static readonly PropertyInfo<Guid> IdProp = RegisterProperty<Guid>(c => c.ID);
		/// <summary>The Login Name of a user.</summary>
		private static readonly PropertyInfo<string> LoginNameProp = RegisterProperty<string>(c => c.LoginName);
		/// <summary>The IP address of the client machine.</summary>
		private static readonly PropertyInfo<string> MobileClientIpAddressProp = RegisterProperty<string>(c => c.MobileClientIpAddress);
		/// <summary>The name of the target agent.</summary>
		private static readonly PropertyInfo<string> TargetAgentProp = RegisterProperty<string>(c => c.TargetAgent);
		/// <summary>The time of the gateway's session creation .</summary>
		private static readonly PropertyInfo<DateTime> CreationTimeProp = RegisterProperty<DateTime>(c => c.CreationTime);
		/// <summary>The time of the last activity in the gateway's session.</summary>
		private static readonly PropertyInfo<DateTime> LastActivityTimeProp = RegisterProperty<DateTime>(c => c.LastActivityTime);
		/// <summary>The number of bytes sent to the target agent.</summary>
		private static readonly PropertyInfo<long> BytesSentToAgentProp = RegisterProperty<long>(c => c.BytesSentToAgent);
		/// <summary>The number of bytes sent to the mobile client.</summary>
		private static readonly PropertyInfo<long> BytesSentToClientProp = RegisterProperty<long>(c => c.BytesSentToClient);

		#endregion

		#region Business Methods

		/// <summary>Gets The identifier of the gateway's session.</summary>
		public Guid ID
		{
			get { return GetProperty(IdProp); }
		}

		/// <summary>Gets The Login Name of a user.</summary>
		public string LoginName
		{
			get { return GetProperty(LoginNameProp); }
		}

		/// <summary>Gets The IP address of the client machine.</summary>
		public string MobileClientIpAddress
		{
			get { return GetProperty(MobileClientIpAddressProp); }
		}

		/// <summary>Gets The name of the target agent.</summary>
		public string TargetAgent
		{
			get { return GetProperty(TargetAgentProp); }
		}

		/// <summary>Gets The time of the gateway's session creation .</summary>
		public DateTime CreationTime
		{
			get { return GetProperty(CreationTimeProp); }
		}

		/// <summary>Gets The time of the last activity in the gateway's session.</summary>
		public DateTime LastActivityTime
		{
			get { return GetProperty(LastActivityTimeProp); }
		}

		/// <summary>Gets The number of bytes sent to the target agent.</summary>
		public Int64 BytesSentToAgent
		{
			get { return GetProperty(BytesSentToAgentProp); }
		}

		/// <summary>Gets The number of bytes sent to the mobile client.</summary>
		public Int64 BytesSentToClient
		{
			get { return GetProperty(BytesSentToClientProp); }
		}

		/// <summary>
		/// BypassPropertyChecks lets the ID be read even when authorization rules would block the
		/// getter.
		/// </summary>
		public override string ToString()
		{
			using (BypassPropertyChecks)
			{
				return this.ID.ToString();
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// The public parameterless constructor leaves every property at its default, such as
		/// Guid.Empty and zero counters.
		/// </summary>
		public Session()
		{
		}

		public Session(SessionInfo sessionInfo)
		{
			InitializeFrom(sessionInfo);
		}

		/// <summary>
		/// Maps SessionInfo fields to properties. UserLoginName becomes LoginName, TargetName
		/// becomes TargetAgent and LastCommunicationByClient becomes LastActivityTime. LoadProperty
		/// writes without running rules, and the debug line reads the values back through the
		/// getters under BypassPropertyChecks.
		/// </summary>
		private void InitializeFrom(SessionInfo sessionInfo)
		{
			LoadProperty(IdProp, sessionInfo.ID);
			LoadProperty(LoginNameProp, sessionInfo.UserLoginName);
			LoadProperty(MobileClientIpAddressProp, sessionInfo.ClientIPAddress);
			LoadProperty(TargetAgentProp, sessionInfo.TargetName);
			LoadProperty(CreationTimeProp, sessionInfo.CreationDate);
			LoadProperty(LastActivityTimeProp, sessionInfo.LastCommunicationByClient);
			LoadProperty(BytesSentToAgentProp, sessionInfo.BytesSentToAgent);
			LoadProperty(BytesSentToClientProp, sessionInfo.BytesSentToClient);

			using (BypassPropertyChecks)
			{
				_log.DebugFormat("InitializeFrom() ID: [{0}] UserLoginName: [{1}] ClientIPAddress: [{2}] TargetName: [{3}] CreationDate: [{4}] LastCommunicationByClient: [{5}] BytesSentToAgent: [{6}] BytesSentToClient: [{7}]",
				ID, LoginName, MobileClientIpAddress, TargetAgent, CreationTime, LastActivityTime, BytesSentToAgent, BytesSentToClient);
			}
		}

		#endregion

		#region Static Factory Methods

		/// <summary>
		/// The data portal wraps a server-side throw twice: DataPortalException, then
		/// CallMethodException, then the original exception. Only a SessionNotFoundException at
		/// that depth becomes a null return. Any other failure, including an ApplicationException
		/// from the fetch, is rethrown unchanged.
		/// </summary>
		public static Session GetSession(Guid sessionId)
		{
			Criteria criteria = new Criteria(sessionId);

			try
			{
				Session result = DataPortal.Fetch<Session>(criteria);
				return result;
			}
			catch (DataPortalException ex)
			{
				Exception FieldResolvingException = ex.InnerException;
				if (FieldResolvingException is Csla.Reflection.CallMethodException)
				{
					Exception TargetInvocationException = FieldResolvingException.InnerException;
					if (TargetInvocationException is SessionNotFoundException)
					{
						_log.ErrorFormat("Session with ID [{0}] not found.", sessionId);
						return null;
					}						
				}

				throw;
			}
		}

		/// <summary>
		/// Serves as a marker thrown by DataPortal_Fetch and recognised by GetSession. The
		/// protected serialization constructor lets it cross the data portal boundary.
		/// </summary>
		[Serializable]
		public class SessionNotFoundException : Exception
		{
			public SessionNotFoundException() { }

			protected SessionNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		}

		#endregion

		#region Server-Side Code

		private void DataPortal_Fetch(Criteria criteria)
		{
			_log.DebugFormat("Fetching session with ID [{0}] from the Gateway.", criteria.SessionId);

			try
			{
				ExecutiveClientProxy proxy = new ExecutiveClientProxy();
				SessionInfo result = proxy.GetSessionInfoCloned(criteria.SessionId);
				// A null SessionInfo means the gateway has no session with this Guid. That case is
				// turned into SessionNotFoundException so GetSession can return null.
				if (result == null)
					throw new SessionNotFoundException();

				InitializeFrom(result);
			}
			catch (SessionNotFoundException)
			{
				string sMessage = string.Format("Session with ID [{0}] not found.", criteria.SessionId);
				EventLogger.Instance.LogWarning(sMessage, EventLogger.EventId.MobileClientSessionGetFailed);
				_log.Info(sMessage);
				throw;
			}
			catch (Exception ex)
			{
				string reason = string.Format("Error gettting session with ID [{0}] from Gateway.", criteria.SessionId);
				string sExcp = reason + " Exception: " + ex.Message;
				if (ex.InnerException != null)
					sExcp += " Inner Exception: " + ex.InnerException;

				_log.Error(sExcp);
				EventLogger.Instance.LogWarning(sExcp, EventLogger.EventId.MobileClientSessionGetFailed);
				throw new ApplicationException(reason, ex);
			}
		}

		#endregion

		#region Criteria

		/// <summary>
		/// Carries the session Guid to DataPortal_Fetch. It is serializable because it travels
		/// through the data portal.
		/// </summary>
		[Serializable]
		private class Criteria
		{
			private readonly Guid _sessionId;

			public Guid SessionId
			{
				get { return _sessionId; }
			}

			public Criteria(Guid sessionId)
			{
				_sessionId = sessionId;
			}
		}

		#endregion

		#region Terminate Session Command

		/// <summary>
		/// Returns false when the gateway reports no such session. It throws an
		/// ApplicationException when the caller is not an administrator or the proxy call fails.
		/// </summary>
		public static bool TerminateSession(Guid sessionId)
		{
			TerminateSessionCommand result = DataPortal.Execute<TerminateSessionCommand>(new TerminateSessionCommand(sessionId));
			return result.Terminated;
		}

		[Serializable()]
		[LicenseCheck("DMG")]
		private class TerminateSessionCommand : SecuredCommandBase<TerminateSessionCommand>
		{
			private bool _terminated = false;
			private readonly Guid _sessionId = Guid.Empty;

			public TerminateSessionCommand(Guid sessionId)
			{
				_sessionId = sessionId;
			}

			public bool Terminated
			{
				get { return _terminated; }
			}

			protected override void DataPortal_Execute()
			{
				_log.DebugFormat("Executing Terminate Session command for a session with ID [{0}]", _sessionId);
				try
				{
					// The SecurityException is caught by the general handler below. It reaches the
					// caller wrapped in an ApplicationException, not as a SecurityException.
					if (!this.IsAdministrator)
						throw new SecurityException("Insufficient rights for terminating a session.");

					ExecutiveClientProxy proxy = new ExecutiveClientProxy();
					// The proxy's false result is read as "session does not exist". It is logged
					// as a failure but returned normally instead of thrown.
					_terminated = proxy.TerminateSession(_sessionId);

					if (_terminated)
					{
						string message = string.Format("The session with ID [{0}] has been terminated.", _sessionId);
						_log.Info(message);
						EventLogger.Instance.LogInfo(message, EventLogger.EventId.MobileClientSessionTerminated);
					}
					else
					{
						string message = string.Format("Terminating session with ID [{0}] failed - session does not exist.", _sessionId);
						_log.ErrorFormat(message);
						EventLogger.Instance.LogWarning(message, EventLogger.EventId.MobileClientSessionTerminationFailed);
					}
				}
				catch (Exception ex)
				{
					string reason = string.Format("The session with ID: {0} could not be terminated.", _sessionId);
					string sExcp = reason + " Exception: " + ex.Message;
					if (ex.InnerException != null)
						sExcp += " Inner Exception: " + ex.InnerException;

					_log.Error(sExcp);
					EventLogger.Instance.LogWarning(sExcp, EventLogger.EventId.MobileClientSessionTerminationFailed);
					throw new ApplicationException(reason, ex);
				}
			}
		}

		#endregion
	}
}
