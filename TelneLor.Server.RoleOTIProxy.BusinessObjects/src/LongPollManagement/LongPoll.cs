/*
 * Runs the long-poll channel through the CSLA data portal, letting the central server collect
 * messages the proxy wants to send and deliver their replies. GetProxyEvents serializes the
 * replies to the previous batch and fetches. On the proxy,
 * DataPortal_Fetch(GetProxyMessagesCriteria) completes the matching waiters, waits briefly for
 * newly queued messages, moves them into pendingMessages and returns them protobuf-encoded. Proxy
 * code queues messages with SendMessageToCentralServer and gets a task back. In the other
 * direction, SendMessageToProxy pushes a central-server message through a DataPortal_Fetch
 * overload to a handler registered with RegisterExternalProxyHandler. All of this state is static
 * and shared by every instance, guarded by lockForMessageQueueClearing, and a watchdog started on
 * the first poll fails every outstanding message once polls stop arriving.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Csla;
using Csla.Security;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common;
using ProtoBuf;
using ProtoBuf.Meta;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement
{
	[Serializable]
	[CslaOtiObject()]
	public sealed partial class LongPoll : BusinessBase<LongPoll>
	{
		#region Static

		/// <summary>
		/// The longest a poll waits for the first queued message before returning an empty batch.
		/// </summary>
		[NonSerialized]
		static readonly TimeSpan Timeout = TimeSpan.FromSeconds( 10 );
		/// <summary>
		/// The watchdog compares this with the time since the last poll; for example, with the last
		/// poll at 10:00:00 the check succeeds from just after 10:01:00, within about one
		/// WatchdogCheckInterval.
		/// </summary>
		[NonSerialized]
		static readonly TimeSpan LostConnectionTimeout = TimeSpan.FromSeconds( 60 );
		[NonSerialized]
		static readonly TimeSpan WatchdogCheckInterval = TimeSpan.FromSeconds( 1 );
		[NonSerialized]
		static readonly ISWLogger _log = new SWLogger();
		/// <summary>
		/// Holds messages accepted by SendMessageToCentralServer that have not yet been handed to a
		/// poll.
		/// </summary>
		[NonSerialized]
		static readonly BlockingCollection<MessageWaiter> queue = new BlockingCollection<MessageWaiter>();
		/// <summary>
		/// Keyed by message ID. An entry leaves when its reply arrives, when the next batch of
		/// replies omits it, or when the connection is lost.
		/// </summary>
		[NonSerialized]
		static readonly Dictionary<Guid, MessageWaiter> pendingMessages = new Dictionary<Guid, MessageWaiter>();     // Messages which was sent to Central Server.
		/// <summary>
		/// Maps each serializable type to its protobuf tag. It is filled once by the static
		/// constructor and used in both directions, so both ends must build the same numbering.
		/// </summary>
		[NonSerialized]
		static readonly Dictionary<Type, int> protoContractTags = new Dictionary<Type, int>();

		#endregion

		#region Properties

		/// <summary>
		/// Holds the protobuf-encoded messages for the central server; it is set only through
		/// LoadProperty in the poll fetch.
		/// </summary>
		static readonly PropertyInfo<byte[]> DataProp = RegisterProperty<byte[]>( c => c.Data );
		public byte[] Data
		{
			get { return GetProperty( DataProp, NoAccessBehavior.ThrowException ); }
		}

		/// <summary>
		/// Carries the external handler's result back through the data portal to
		/// SendMessageToProxy.
		/// </summary>
		static readonly PropertyInfo<object> ResultForCentralServerProp = RegisterProperty<object>( c => c.ResultForCentralServer );
		object ResultForCentralServer
		{
			get { return GetProperty( ResultForCentralServerProp, NoAccessBehavior.ThrowException ); }
			set { SetProperty( ResultForCentralServerProp, value ); }
		}

		/// <summary>
		/// Filled from the static proxySessionID on each poll.
		/// </summary>
		static readonly PropertyInfo<Guid> ProxySessionIdProp = RegisterProperty<Guid>( c => c.ProxySessionId );
		Guid ProxySessionId
		{
			get { return GetProperty( ProxySessionIdProp, NoAccessBehavior.ThrowException ); }
			set { SetProperty( ProxySessionIdProp, value ); }
		}

		#endregion

		#region IsLongPollOffline

		[NonSerialized]
		static DateTime lastServerRequestTime;
		[NonSerialized]
		static bool isConnected = false;
		[NonSerialized]
		static bool _isLongPollOffline = true;

		public static bool IsLongPollOffline
		{
			get
			{
				// When the local role is disabled the flag is not used; a ping through the data
				// portal decides instead, where success means online and any exception means
				// offline.
				if ( !Role.GetRole().Enabled )
				{
					try
					{
						DataPortal.Fetch<LongPoll>( new PingMessage() );
						return false;
					}
					catch
					{
						return true;
					}
				}

				return _isLongPollOffline;
			}
			private set
			{
				if ( _isLongPollOffline == value )
					return;

				_isLongPollOffline = value;
			}
		}

		#endregion

		#region Events

		[NonSerialized]
		static readonly object lockForMessageQueueClearing = new object();
		/// <summary>
		/// Polls block on this until Start sets it.
		/// </summary>
		[NonSerialized]
		static ManualResetEventSlim delayStart = new ManualResetEventSlim( false );
		/// <summary>
		/// Session ID from the central server's last poll. A different value while online is
		/// treated as a central-server restart.
		/// </summary>
		[NonSerialized]
		static Guid serverSessionID = Guid.Empty;
		/// <summary>
		/// Regenerated only when the watchdog declares the connection lost.
		/// </summary>
		[NonSerialized]
		static Guid proxySessionID = Guid.NewGuid();
		public static event Action InitialConnect;
		public static event Action LostConnection;
		public static event Action Reconnected;

		void OnInitialConnect()
		{
			_log.Info( "LongPoll is connected to central server." );
			_isLongPollOffline = false;
			// Only the first poll calls OnInitialConnect, so only one watchdog loop is started.
			StartConnectionWatchdog();

			try
			{
				var handler = InitialConnect;
				// The handler runs on a separate task, so its own exceptions stay in that task;
				// the catch only covers starting it.
				if ( handler != null )
					Task.Factory.StartNew( handler );
			}
			catch ( Exception ex )
			{
				_log.ErrorFormat( "Error on handling InitialConnect event.", ex.ToString() );
				throw;
			}

		}

		void StartConnectionWatchdog()
		{
			Task.Factory.StartNew( () =>
			{
				while ( true )
				{
					try
					{
						// The property is read again after being set because, when the role is
						// disabled, the getter answers by ping instead of from the flag, and the
						// loss event fires only if that ping also reports offline.
						if ( DateTime.Now - lastServerRequestTime > LostConnectionTimeout && !IsLongPollOffline )
						{
							IsLongPollOffline = true;

							if ( IsLongPollOffline )
								OnLostConnection( true );
						}
					}
					catch ( Exception ex )
					{
						LongPoll._log.ErrorFormat( "Error during processing LongPoll channel events: {0}", ex.ToString() );
					}

					Thread.Sleep( WatchdogCheckInterval );
				}
			} );
		}

		/// <summary>
		/// Called with true from the watchdog, giving the proxy a new session ID, and with false
		/// when only the central server's session changed.
		/// </summary>
		void OnLostConnection( bool generateNewSessionId )
		{
			_log.Info( "LongPoll OnLostConnection fired." );

			if ( generateNewSessionId )
				proxySessionID = Guid.NewGuid();

			try
			{
				var handler = LostConnection;
				if ( handler != null )
					Task.Factory.StartNew( handler );
			}
			catch ( Exception ex )
			{
				_log.ErrorFormat( "Error on handling LostConnection event.", ex.ToString() );
				throw;
			}

			// Held so SendMessageToCentralServer cannot queue a message between draining and
			// clearing. Every queued and every sent-but-unanswered waiter is failed with
			// LongPollChannelException.
			lock ( lockForMessageQueueClearing )
			{
				var errorMessage = "LongPoll channel lost connection to central server.";
				MessageWaiter queuedMessage;
				while ( queue.TryTake( out queuedMessage ) )
				{
					queuedMessage.Completion.SetException( new LongPollChannelException( errorMessage ) );
				}

				foreach ( var kvp in pendingMessages )	// Sent via LongPoll messages.
				{
					kvp.Value.Completion.SetException( new LongPollChannelException( errorMessage ) );
				}

				pendingMessages.Clear();
			}
		}

		void OnReconnected()
		{
			_log.Info( "LongPoll OnReconnected fired." );

			try
			{
				var handler = Reconnected;
				if ( handler != null )
					Task.Factory.StartNew( handler );
			}
			catch ( Exception ex )
			{
				_log.ErrorFormat( "Error on handling Reconnected event.", ex.ToString() );
				throw;
			}
		}

		#endregion

		#region External handlers support

		/// <summary>
		/// Keyed by the message's exact runtime type.
		/// </summary>
		[NonSerialized]
		static ConcurrentDictionary<Type, Action<CentralServerMessageBase>> externalProxyHandlers = new ConcurrentDictionary<Type, Action<CentralServerMessageBase>>();

		public static void RegisterExternalProxyHandler<T>( Action<T> action )
			where T : CentralServerMessageBase
		{
			// Registering the same T again replaces the earlier handler. The wrapper casts back to
			// T before calling the action.
			externalProxyHandlers[typeof( T )] = ( a ) => action.Invoke( (T) a );
		}

		void HandleMessageExternally<T>( CentralServerMessageBaseTyped<T> message )
		{
			_log.DebugFormat( "Choosing message handler for message {0} from CS.", message );
			var messageType = message.GetType();
			Action<CentralServerMessageBase> handler;

			// Lookup uses the exact runtime type, so a subclass of a registered type has no
			// handler and gets NotSupportedException.
			if ( externalProxyHandlers.TryGetValue( messageType, out handler ) )
			{
				handler.Invoke( message );
			}
			else
			{
				var errorMessage = string.Format( "Message {0} doesn't have registered handler on proxy.", messageType );
				_log.ErrorFormat( errorMessage );
				throw new NotSupportedException( errorMessage );
			}
		}

		#endregion

		#region Fetch: Central server messages

		/// <summary>
		/// The data portal picks the overload from the criteria type. The handler is expected to
		/// set message.Result, which is then stored for SendMessageToProxy to return.
		/// </summary>
		void DataPortal_Fetch( ApproveAgentServerMessage message )
		{
			HandleMessageExternally( message );
			ResultForCentralServer = message.Result;
		}

		void DataPortal_Fetch( BlockAgentServerMessage message )
		{
			HandleMessageExternally( message );
			ResultForCentralServer = message.Result;
		}

		void DataPortal_Fetch( SendUnattendedLinkToAgentServerMessage message )
		{
			HandleMessageExternally( message );
			ResultForCentralServer = message.Result;
		}

		void DataPortal_Fetch( RegenerateUnattendedPackageServerMessage message )
		{
			HandleMessageExternally( message );
			ResultForCentralServer = message.Result;
		}

		#endregion

		/// <summary>
		/// Private so instances come only from the data portal.
		/// </summary>
		private LongPoll()
		{
			/* require use of factories */
		}

		static LongPoll()
		{
			CreateMapping();
		}

		/// <summary>
		/// Assigns tags from 0 in the order GetNestedTypes returns LongPoll's nested types,
		/// numbering each type's fields from 1 over its properties. The second loop adds a closed
		/// ProxyMessageResponseTyped&lt;T&gt; for each T used by a ProxyMessageBaseTyped subclass;
		/// for example, AgentOnlineProxyMessage adds ProxyMessageResponseTyped&lt;Guid&gt;, while
		/// the many bool messages share one entry through the ContainsKey check.
		/// </summary>
		static void CreateMapping()
		{
			int n = 0;
			foreach ( Type t in typeof( LongPoll ).GetNestedTypes() )
			{
				protoContractTags[t] = n++;

				var mt = RuntimeTypeModel.Default.Add( t, false );

				int i = 1;
				foreach ( var prop in t.GetProperties() )
				{
					mt.AddField( i++, prop.Name );
				}
			}

			foreach (
				Type t in typeof( LongPoll ).GetNestedTypes().Where( o => o.BaseType != null && o.BaseType.IsGenericType &&
				                                                          o.BaseType.GetGenericTypeDefinition() == typeof( ProxyMessageBaseTyped<> ) ).Select( o => o.BaseType.GetGenericArguments()[0] ) )
			{
				var genType = typeof( ProxyMessageResponseTyped<> ).MakeGenericType( t );
				if ( !protoContractTags.ContainsKey( genType ) )
				{
					protoContractTags[genType] = n++;
					var mtnew = RuntimeTypeModel.Default.Add( genType, false );

					int i = 1;
					foreach ( var prop in genType.GetProperties() )
					{
						mtnew.AddField( i++, prop.Name );
					}
				}
			}
		}

		/// <summary>
		/// Called on the polling side. previousResults are the replies to the last batch received.
		/// An ApplicationException raised by the proxy-side fetch is rethrown unchanged, and any
		/// other exception is wrapped as a channel error.
		/// </summary>
		public static ProxyEventsResponse GetProxyEvents( List<ProxyMessageResponse> previousResults, Guid sessionId )
		{
			_log.Debug( "Called GetProxyEvents" );
			var criteria = new GetProxyMessagesCriteria();
			criteria.ServerSessionId = sessionId;

			using ( var sourceStream = new MemoryStream() )
			{
				Serialize( sourceStream, previousResults );
				criteria.Results = sourceStream.ToArray();
			}
			_log.Debug( "GetProxyEvents - serialization of previousResults is done." );
			LongPoll data = null;

			try
			{
				data = DataPortal.Fetch<LongPoll>( criteria );
			}
			catch ( ApplicationException )
			{
				_log.ErrorFormat( "GetProxyEvents - error on processing messages." );
				throw;
			}
			catch ( Exception ex )
			{
				_log.ErrorFormat( "GetProxyEvents - error during comminucation." );
				throw new LongPollChannelException( "Error during transfering data between proxy and CS.", ex );
			}

			_log.Debug( "GetProxyEvents - trying deserialize response from proxy." );
			using ( var sourceStream = new MemoryStream( data.Data ) )
			{
				return new ProxyEventsResponse
				{
					Messages = Deserialize<ProxyMessageBase>( sourceStream ),
					ProxySessionID = data.ProxySessionId
				};
			}
		}

		/// <summary>
		/// The queue check and insert happen under the lock, so a message is either refused while
		/// offline or failed by OnLostConnection, never left behind. The task completes when a
		/// reply with the new ID arrives, and faults on a faulted reply, a missing reply or a lost
		/// connection.
		/// </summary>
		public static Task<T> SendMessageToCentralServer<T>( ProxyMessageBaseTyped<T> message )
		{
			_log.Debug( "Called SendMessageToCentralServer" );
			MessageWaiter waiter = null;
			lock ( lockForMessageQueueClearing )	// Prevent deferred sent messages to be added in queue after OnLostConnection has been fired.
			{
				if ( IsLongPollOffline )
					throw new LongPollChannelException( "Channel is not available now." );

				waiter = new MessageWaiter( message );
				message.ID = Guid.NewGuid();
				queue.Add( waiter );
			}

			_log.Debug( "SendMessageToCentralServer - message is added to queue" );
			// The waiter completes with object, and this continuation casts it to T.
			return waiter.Completion.Task.ContinueWith( t => (T) t.Result, TaskContinuationOptions.ExecuteSynchronously );
		}

		/// <summary>
		/// Synchronous: returns only after the proxy's handler has run, and the cast fails if the
		/// handler stored a value of another type.
		/// </summary>
		public static T SendMessageToProxy<T>( CentralServerMessageBaseTyped<T> message )
		{
			_log.Debug( "Called SendMessageToProxy" );
			var response = DataPortal.Fetch<LongPoll>( message );
			_log.DebugFormat( "SendMessageToProxy - casting Result from {0} to {1}", response, typeof( T ) );
			return (T) response.ResultForCentralServer;
		}

		/// <summary>
		/// Releases every poll blocked in DataPortal_Fetch, both now and later, since the event
		/// stays set.
		/// </summary>
		public static void Start()
		{
			delayStart.Set();
		}

		#region Fetch: Ping

		[Serializable]
		class PingMessage
		{ }

		void DataPortal_Fetch( PingMessage message )
		{
			VerifyProxyIdentity();
		}

		#endregion

		void VerifyProxyIdentity()
		{
			if ( !Role.GetRole().Enabled )
				throw new ProxyNotAvailableException();
		}

		[Serializable]
		class GetProxyMessagesCriteria
		{
			public Guid ServerSessionId { get; set; }
			public byte[] Results { get; set; }
		}

		/// <summary>
		/// Handles one long poll: it waits for Start, checks the role, records the poll time,
		/// updates connection state, settles the replies to the last batch, then returns the next
		/// batch.
		/// </summary>
		void DataPortal_Fetch( GetProxyMessagesCriteria m )
		{
			delayStart.Wait();
			VerifyProxyIdentity();

			lastServerRequestTime = DateTime.Now;
			_log.Debug( "GetProxyEventsCriteria called." );

			List<ProxyMessageResponse> deserializedResponses;
			try
			{
				// First poll: connects and starts the watchdog. A session ID that changes while
				// online fails all outstanding messages but keeps the proxy session ID. A poll
				// arriving after the watchdog marked the channel offline brings it back online.
				if ( !isConnected )
				{
					isConnected = true;
					OnInitialConnect();
					serverSessionID = m.ServerSessionId;
				}
				else if ( !IsLongPollOffline && serverSessionID != m.ServerSessionId )
				{
					serverSessionID = m.ServerSessionId;
					OnLostConnection(false);
					OnReconnected();
				}
				else if ( IsLongPollOffline )
				{
					serverSessionID = m.ServerSessionId;
					IsLongPollOffline = false;
					OnReconnected();
				}


				_log.Debug( "Reading responses from central server." );
				deserializedResponses = new List<ProxyMessageResponse>();
				// When Results is null, no replies are processed and pendingMessages is left as it
				// is.
				if ( m.Results != null )
				{
					using ( var sourceStream = new MemoryStream( m.Results ) )
					{
						deserializedResponses = Deserialize<ProxyMessageResponse>( sourceStream );
						_log.DebugFormat( "Succesfully readed {0} responses.", deserializedResponses.Count );

						lock ( lockForMessageQueueClearing )
						{
						foreach ( var response in deserializedResponses )
						{
							MessageWaiter waiter = null;
							// A reply with no pending entry, such as one for a message already
							// failed on connection loss, is only logged.
							if ( pendingMessages.TryGetValue( response.ID, out waiter ) )
							{
								pendingMessages.Remove( response.ID );

								if ( response.IsFaulted )
								{
									_log.ErrorFormat( "Server got exception during processing {0}.", waiter.Message );
									waiter.Completion.SetException( new LongPollServerProcessingException() );
								}
								else
								{
									waiter.Completion.SetResult( response.GetResult() );
								}

							}
							else
							{
								_log.ErrorFormat( "Unable to found source message for response from central server. Type: {0}", response );
							}

						}

						// Because the leftover check runs after every reply batch, each message
						// sent in one poll must be answered in the next poll's results, or it
						// fails.
						if ( pendingMessages.Count > 0 )	// If pendingMessaged contains old messages from previous lost connection - drop them.
						{
							foreach ( var kvp in pendingMessages.ToList() )
							{
								pendingMessages.Remove( kvp.Key );
								var errorText = string.Format( "Central server forgot to handle this message: {0}", kvp.Value.Message );
								kvp.Value.Completion.SetException( new Exception( errorText ) );
								_log.ErrorFormat( errorText );
							}
						}
						}
					}

				}

				var messages = new List<ProxyMessageBase>();
				_log.Debug( "Start waiting on proxy for events." );
				MessageWaiter mw;

				// Waits up to Timeout for the first message, then takes whatever else is already
				// queued without waiting, so a batch can hold several messages.
				if ( queue.TryTake( out mw, Timeout ) )
				{
					lock ( lockForMessageQueueClearing )
					{
					// Moved into pendingMessages before being sent, so that the next poll's
					// replies can find it.
					pendingMessages.Add( mw.Message.ID, mw );
					messages.Add( mw.Message );

					while ( queue.Count > 0 )
					{
						mw = queue.Take();
						pendingMessages.Add( mw.Message.ID, mw );
						messages.Add( mw.Message );
					}
					}
				}
				_log.DebugFormat( "Prepared {0} messages for transfer.", messages.Count );

				using ( var targetStream = new MemoryStream() )
				{
					Serialize( targetStream, messages );
					LoadProperty( DataProp, targetStream.ToArray() );
					ProxySessionId = proxySessionID;
				}
			}
			catch ( Exception ex )
			{
				const string eventLogMessage = "Error during fetching messages on proxy LongPoll.";
				string logMessage = eventLogMessage + " Exception: " + ex.Message;
				if ( null != ex.InnerException )
				{
					logMessage += " Inner Exception: " + ex.InnerException;
				}

				_log.Error( logMessage );
				EventLogger.Instance.LogWarning( logMessage, EventLogger.EventId.Id3005LongPollTransferError );
				throw new ApplicationException( eventLogMessage, ex );
			}
		}

		/// <summary>
		/// Writes each item with a Base128 length prefix and uses its type's tag as the field
		/// number, so the reader can pick the right type per item.
		/// </summary>
		static void Serialize<T>( Stream targetStream, List<T> sourceData )
		{
			try
			{
				foreach ( var item in sourceData )
				{
					Serializer.NonGeneric.SerializeWithLengthPrefix( targetStream, item, PrefixStyle.Base128, GetTagForType( item.GetType() ) );
				}
			}
			catch ( System.Exception ex )
			{
				_log.Debug( "Error during Serialize in LongPoll: " + ex.ToString() );
				throw;
			}
		}

		/// <summary>
		/// Reads items until TryDeserializeWithLengthPrefix reports no more data; an empty stream
		/// gives an empty list.
		/// </summary>
		static List<T> Deserialize<T>( Stream sourceStream )
		{
			try
			{
				var messages = new List<T>();

				while ( true )
				{
					object m;
					var readed = Serializer.NonGeneric.TryDeserializeWithLengthPrefix( sourceStream, PrefixStyle.Base128, GetTypeForTag, out m );
					if ( readed )
					{
						messages.Add( (T) m );
					}
					else
					{
						break;
					}
				}

				return messages;
			}
			catch ( System.Exception ex )
			{
				_log.Debug( "Error during Deserialize in LongPoll: " + ex.ToString() );
				throw;
			}
		}

		static int GetTagForType( Type t )
		{
			return protoContractTags[t];
		}

		/// <summary>
		/// Searches linearly; First throws for a tag that no mapped type has.
		/// </summary>
		static Type GetTypeForTag( int i )
		{
			return protoContractTags.First( o => o.Value == i ).Key;
		}

		/// <summary>
		/// Pairs a queued message with the completion source that SendMessageToCentralServer's task
		/// waits on.
		/// </summary>
		private class MessageWaiter
		{

			public MessageWaiter( ProxyMessageBase message )
			{
				Message = message;
				Completion = new TaskCompletionSource<object>();
			}

			public ProxyMessageBase Message
			{ get; private set; }

			public TaskCompletionSource<object> Completion
			{ get; private set; }
		}
	}
}
