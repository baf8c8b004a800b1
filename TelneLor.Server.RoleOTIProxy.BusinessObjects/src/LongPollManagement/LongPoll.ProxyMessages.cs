/*
 * Defines the exceptions, envelopes and message types nested in LongPoll that travel between the
 * proxy and the central server. Central-server messages are pushed to the proxy, and a registered
 * handler fills in their typed Result, which goes back as the reply. Proxy messages are queued on
 * the proxy and collected by the central server's long poll. Each reply comes back as a
 * ProxyMessageResponseTyped<T> carrying the same ID, so the proxy can match it to the waiting
 * sender. Every nested type here gets a protobuf tag from its position among LongPoll's nested
 * types, and its fields are numbered from its properties, so adding, removing or reordering types
 * or properties changes the wire format on both ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement
{
    public partial class LongPoll
    {
        #region Exceptions

        /// <summary>
        /// Thrown by VerifyProxyIdentity when the proxy role is disabled, which rejects pings and
        /// polls.
        /// </summary>
        [Serializable]
        public class ProxyNotAvailableException : Exception
        {
            
        }

        /// <summary>
        /// Используется для всех ошибок, связанных с работой канала LongPoll и
        /// доставкой сообщений.
        /// </summary>
        [Serializable]
        public class LongPollChannelException : Exception
        {
            /// <summary>
            /// Used by GetProxyEvents to wrap any non-ApplicationException failure of the data
            /// portal call.
            /// </summary>
            public LongPollChannelException(string message, Exception innerException) 
                : base(message, innerException)
            {
                
            }

            public LongPollChannelException(string message)
                : base(message)
            {

            }

            /// <summary>
            /// Serialization constructor, needed so the exception can be rebuilt after crossing a
            /// serialization boundary.
            /// </summary>
            protected LongPollChannelException(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {

            }

            public LongPollChannelException()
            {

            }
        }

        /// <summary>
        /// Set on the sender's task when the central server's reply for its message has IsFaulted
        /// set.
        /// </summary>
        [Serializable]
        public class LongPollServerProcessingException : Exception
        {
            
        }
        #endregion

        #region ProxySessionResult

        /// <summary>
        /// Result of one GetProxyEvents poll, holding the messages the proxy had queued plus the
        /// proxy's current session ID.
        /// </summary>
        public class ProxyEventsResponse
        {
            public List<ProxyMessageBase> Messages { get; set; }
            /// <summary>
            /// This ID changes whenever the proxy's watchdog declares the connection lost, so the
            /// caller can detect that earlier messages were dropped.
            /// </summary>
            public Guid ProxySessionID { get; set; }
        }

        #endregion

        #region Messages

        #region CentralServerMessage

        [Serializable]
        public abstract class CentralServerMessageBase
        {

        }

        /// <summary>
        /// Result starts at default(T), and the registered external handler must set it, because
        /// DataPortal_Fetch copies it back to the central server after the handler returns.
        /// </summary>
        [Serializable]
        public abstract class CentralServerMessageBaseTyped<T> : CentralServerMessageBase
        {
            public T Result { get; set; }
        }

        [Serializable]
        public class ApproveAgentServerMessage : CentralServerMessageBaseTyped<bool>
        {
            public string AgentId { get; set; }
            public string CertificateThumbprint { get; set; }
            public byte[] UniqueCertificate { get; set; }
        }

        [Serializable]
        public class BlockAgentServerMessage : CentralServerMessageBaseTyped<bool>
        {
            /// <summary>
            /// Why an agent is disconnected, passed through to whichever handler is registered for
            /// BlockAgentServerMessage.
            /// </summary>
            public enum DisconnectReason
            {
                Unknown,
                AgentBlocked,
                AgentRemoved,
                LongPollDown
            }

            public string AgentId { get; set; }
            public DisconnectReason Reason { get; set; }
        }

        [Serializable]
        public class SendUnattendedLinkToAgentServerMessage : CentralServerMessageBaseTyped<SendUnattendedLinkToAgentServerMessage.ResultType>
        {
            /// <summary>
            /// Outcome reported back for a link delivery to an agent.
            /// </summary>
            public enum ResultType
            {
                Connected,
                NotConnected,
                InSession
            }

            public string SessionId { get; set; }
            public string AgentId { get; set; }
            public string Link { get; set; }
        }

        [Serializable]
        public class RegenerateUnattendedPackageServerMessage : CentralServerMessageBaseTyped<bool>
        {
            public bool ForceReplaceProxyCertificate { get; set; }
        }

        #endregion

        #region ProxyMessage
        /// <summary>
        /// Base of messages the proxy sends to the central server. ID is assigned by
        /// SendMessageToCentralServer when the message is queued, and the reply must carry the same
        /// ID.
        /// </summary>
        public abstract class ProxyMessageBase
        {
            public Guid ID { get; set; }
            /// <summary>
            /// When set on the reply, the proxy-side task faults with
            /// LongPollServerProcessingException instead of returning Result.
            /// </summary>
            public bool IsFaulted { get; set; }

            public abstract ProxyMessageResponse CreateResponse();
        }

        public abstract class ProxyMessageBaseTyped<T> : ProxyMessageBase
        {
            /// <summary>
            /// Builds the reply envelope by copying ID and IsFaulted and moving Result into
            /// Response, so the proxy can find its pending waiter by ID and hand back the typed
            /// value.
            /// </summary>
            public override ProxyMessageResponse CreateResponse()
            {
                return new ProxyMessageResponseTyped<T>
                {
                    ID = ID,
                    Response = Result,
                    IsFaulted = IsFaulted
                };
            }

            public T Result { get; set; }
        }
        #endregion

        #region ProxyMessageResponse
        /// <summary>
        /// Reply envelope read on the proxy, where it is matched to a pending message by ID.
        /// </summary>
        public abstract class ProxyMessageResponse
        {
            public Guid ID { get; set; }
            public bool IsFaulted { get; set; }

            /// <summary>
            /// Returns the payload as object so the untyped waiter can complete, and
            /// SendMessageToCentralServer's continuation casts it back to T.
            /// </summary>
            public abstract object GetResult();
        }

        public class ProxyMessageResponseTyped<T> : ProxyMessageResponse
        {
            public T Response { get; set; }

            public override object GetResult()
            {
                return Response;
            }
        }

        #endregion

        #region File Changed Message
        /// <summary>
        /// Carries the new file contents, and the bool result reports the central server's answer.
        /// </summary>
        public class UnattendedInstallFileChangedProxyMessage : ProxyMessageBaseTyped<bool>
        {
            public byte[] FileData { get; set; }
        }
        #endregion

        #region Agent States
        /// <summary>
        /// Announces an agent coming online, and the central server answers with a Guid.
        /// </summary>
        public class AgentOnlineProxyMessage : ProxyMessageBaseTyped<Guid>
        {
            public string AgentId { get; set; }
            public string ComputerName { get; set; }
            public bool ConnectedWithUniqueCertificate { get; set; }
        }

        public class AgentOfflineProxyMessage : ProxyMessageBaseTyped<bool>
        {
            public string AgentId { get; set; }
        }
        #endregion


        #region Cert Sync
        /// <summary>
        /// Asks the central server for certificate material for the named proxy host.
        /// </summary>
        public class CertificateSyncProxyMessage : ProxyMessageBaseTyped<CertificateSyncResponse>
        {
            public string ProxyHostname { get; set; }
        }

        public class CertificateSyncResponse
        {
            public byte[] CARootPublicCertificate { get; set; }
            public byte[] MasterCertificate { get; set; }
            public byte[] InstallTimeCertificate { get; set; }
        }
        #endregion

        #region CS Settings
        public class GetCsSettingsProxyMessage : ProxyMessageBaseTyped<CsSettingsResponse>
        {

        }
        /// <summary>
        /// Response of <see cref="GetCsSettingsProxyMessage"/>
        /// </summary>
        public class CsSettingsResponse
        {
            public bool IsUnattendedForwarding { get; set; }
            public string UnattendedListeningHost { get; set; }
            public int UnattendedListeningPort { get; set; }
        }
        #endregion

        #region GetValidAgentList

        /// <summary>
        /// Requests the list of agent identities the central server considers valid.
        /// </summary>
        public class GetValidAgentListProxyMessage : ProxyMessageBaseTyped<ValidAgentsListResponse>
        {
            
        }

        public class ValidAgentsListResponse
        {
            public List<TelneLor.Server.Common.AgentIdentity> List { get; set; }
        }
        #endregion

        #region Agent Approval
        /// <summary>
        /// Requests an approval decision for an agent, and the reply carries both the decision and
        /// a message.
        /// </summary>
        public class AgentApprovalMessage : ProxyMessageBaseTyped<AgentApprovalResponse>
        {
            public string TicketId { get; set; }
            public string AgentId { get; set; }

        }

        public class AgentApprovalResponse
        {
            public string Message { get; set; }
            public bool IsApproved { get; set; }
        }


        #endregion


        #region GetProxySummaryInformation

        /// <summary>
        /// Requests counts of online, approved and pending remote hosts.
        /// </summary>
        public class GetProxySummaryInformationProxyMessage : ProxyMessageBaseTyped<ProxySummaryInformationResponse>
        {

        }


        public class ProxySummaryInformationResponse
        {
            public int OnlineRemoteHosts { get; set; }
            public int ApprovedRemoteHosts { get; set; }
            public int PendingRemoteHosts { get; set; }
        }

        #endregion

        #endregion
    }
}
