/*
 * Carries an agent's id, certificate thumbprint and blocked flag, serialized by protobuf-net.
 */
using ProtoBuf;

namespace TelneLor.Server.Common
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class AgentIdentity
    {
        public string AgentId { get; set; }
        public string CertificateThumbprint { get; set; }
        public bool IsBlocked { get; set; }
    }
}
