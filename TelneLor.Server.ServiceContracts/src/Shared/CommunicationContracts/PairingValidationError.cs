/*
 * Fault detail for the pairing operations, declared on PairServer and UnpairServer. It pairs an
 * error code with a message and can also carry the client and service versions and a role type
 * name. Every property has a private setter marked DataMember, so the serializer can fill it while
 * other code sets values only through the constructors. Enum members are written by name, so their
 * implicit numbers stay off the wire.
 */
using System;
using System.Runtime.Serialization;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;

namespace TelneLor.Server.ServiceContracts.Shared.CommunicationContracts
{
    [DataContract(Namespace = Constants.DefaultContractNamespace)]
    public enum PairingValidationErrorCode
    {
        [EnumMember]
        General = 0,
        [EnumMember]
        PairingAlreadyEstablished,
        [EnumMember]
        PairingWithOtherSubjectAlreadyEstablished,
        [EnumMember]
        MissingClientCertificate,
        [EnumMember]
        PairingPasswordNotSpecified,
        [EnumMember]
        WrongPairingPassword,
        [EnumMember]
        CentralServerThumbprintNotSpecified,
        [EnumMember]
        InvalidComponentVersion,
        [EnumMember]
        CentralServerIsRunningOnTargetMachine,
    }

    [DataContract(Namespace = Constants.DefaultContractNamespace)]
    public class PairingValidationError
    {
        [DataMember]
        public PairingValidationErrorCode Code { get; private set; }

        [DataMember]
        public string Message { get; private set; }

        [DataMember]
        public Version ServiceVersion { get; private set; }

        [DataMember]
        public Version ClientVersion { get; private set; }

        [DataMember]
        public string RoleTypeName { get; private set; }

        /// <summary>
        /// Shortcut that gives the message the General code.
        /// </summary>
        public PairingValidationError(string message)
            : this(PairingValidationErrorCode.General, message)
        {
        }

        public PairingValidationError(
            PairingValidationErrorCode code, string message)
        {
            Code = code;
            // A null message becomes empty here, but deserialization runs no constructor, so a
            // received Message can still be null.
            Message = message ?? string.Empty;
        }

        /// <summary>
        /// Only this overload sets the versions and role name; the other two leave them null.
        /// </summary>
        public PairingValidationError(
            PairingValidationErrorCode code, string message,
            Version clientVersion, Version serviceVersion, string roleTypeName)
        {
            Code = code;
            Message = message ?? string.Empty;
            ServiceVersion = serviceVersion;
            ClientVersion = clientVersion;
            RoleTypeName = roleTypeName;
        }

        /// <summary>
        /// Shows only the code and message, for example PairingValidationError
        /// {WrongPairingPassword, text}; the doubled braces print literal braces.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PairingValidationError {{{0}, {1}}}", Code, Message);
        }
    }
}
