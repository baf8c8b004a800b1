using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common;
using TelneLor.Server.Strings;
using TelneLor.Server.Interfaces;
using TelneLor.Server.BusinessObjects;
using ProtoBuf;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects
{
    /// <summary>
    /// The data fields sent to the remote agent to install and trust the OTI infrastructure.
    /// </summary>
    [Serializable]
    [ProtoContract(Name = "UnattendedAgentInstallConfig")]
    public class UnattendedAgentInstallConfig : global::ProtoBuf.IExtensible
    {

        /// <summary>
        /// Field numbers 1 to 5 and their names form the wire contract with the agent; renumbering
        /// or reusing one breaks existing senders or receivers.
        /// </summary>
        private string _RemoteProxyUrl;
        /// <summary>
        /// URL of the OTI proxy that the agent should connect to
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"RemoteProxyUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string RemoteProxyUrl
        {
            get { return _RemoteProxyUrl; }
            set { _RemoteProxyUrl = value; }
        }

        /// <summary>
        /// Required on the wire, so the config fails to serialize or parse without it.
        /// </summary>
        private string _CARootPublicCertificate;
        /// <summary>
        /// Root certificate authority of the PKI domain the OTI infrastructure resides in
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = @"CARootPublicCertificate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string CARootPublicCertificate
        {
            get { return _CARootPublicCertificate; }
            set { _CARootPublicCertificate = value; }
        }

        private string _AgentCertificate;
        /// <summary>
        /// The private/public key pair and certificate chain issued from the PKI infrastructure that the agent will use to identify itself.
        /// <remarks>The public certificates portion of this can be obtain from a cert well</remarks>
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name = @"AgentCertificate", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string AgentCertificate
        {
            get { return _AgentCertificate; }
            set { _AgentCertificate = value; }
        }

        /// <summary>
        /// Defaults to empty rather than null; with DefaultValue("") an empty value is left off the
        /// wire and reads back as empty.
        /// </summary>
        private string _ApprovalTicket = "";
        /// <summary>
        /// Approval ticket seed that is used for introduction.  This may be blank in the case where the agent is installed by the user and seeded/introduced manually.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = @"ApprovalTicket", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [DefaultValue("")]
        public string ApprovalTicket
        {
            get { return _ApprovalTicket; }
            set { _ApprovalTicket = value; }
        }

        /// <summary>
        /// Optional like the approval ticket, so an empty value means no central server
        /// introduction is sent.
        /// </summary>
        private string _CentralServerUrl = "";
        /// <summary>
        /// In certain circumstances the agent could need muliple introductions, this is where the computer is outside the target PKI PKI infrastructure, so PKI based connections will not be possible. Thus the agent will need to connect to the central server using basic Windows authentication.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = @"CentralServerUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [DefaultValue("")]
        public string CentralServerUrl
        {
            get { return _CentralServerUrl; }
            set { _CentralServerUrl = value; }
        }

        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Keeps fields that this contract does not know, so a newer sender's extra members survive
        /// a round trip.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
