using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public enum AuthenticationErrorCode
    {
        /// <summary>
        /// General OTI Error. Displayed as is, or as part of a list of errors.
        /// </summary>
        [EnumMember]
        General = 0,

        /// <summary>
        /// User has open sessions on another computer. Close sessions on another computer or retry again with different flag in input to close them
        /// automatically.
        /// </summary>
        [EnumMember]
        ExistSessionsOnAnotherComputer,
        
        /// <summary>
        /// Session has expired or has been closed from another computer.
        /// </summary>
        [EnumMember]
        SessionHasExpiredOrWasClosedFromAnotherComputer,

        /// <summary>
        /// With no explicit value, ChangePasswordError takes 3 by declaration order, so inserting
        /// members above renumbers it.
        /// </summary>
        [EnumMember]
        ChangePasswordError
    }

    [DataContract]
    public class AuthenticationError
    {
        public AuthenticationErrorCode Code
        {
            get
            {
                return code;
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
        }

        [DataMember]
        private AuthenticationErrorCode code;
        [DataMember]
        private string message = string.Empty;

        /// <summary>
        /// The single-argument form always reports General.
        /// </summary>
        public AuthenticationError(string message)
            : this(AuthenticationErrorCode.General, message)
            {
            }

        public AuthenticationError(AuthenticationErrorCode code, string message)
        {
            this.code = code;
            // Null becomes an empty string, so Message and ToString never yield null text from
            // this constructor.
            this.message = message ?? string.Empty;
        }

        public override string ToString()
        {
            // Doubled braces are literal: code General with message "x" formats as
            // AuthenticationError {General, x}.
            return string.Format("AuthenticationError {{{0}, {1}}}", code, message);
        }
    }
}
