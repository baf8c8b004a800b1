/*
 * General error payload: a message, plus an error code of any value type in the generic subclass.
 * Both fields are readonly and serialized under the fixed names Message and ErrorCode, so renaming
 * the fields leaves the wire shape unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.Shared {
    [DataContract]
    public class ServerError {
        public string Message {
            get { return message; }
        }
        
        [DataMember(Name = "Message")]
        private readonly string message = String.Empty;
        
        public ServerError(string message) {
            // A null argument replaces the empty default, so Message can be null here.
            this.message = message;
        }
    }

    [DataContract]
    public class ServerError<TErrorCodeEnumType> : ServerError where TErrorCodeEnumType : struct {
        [DataMember(Name = "ErrorCode")]
        private readonly TErrorCodeEnumType errorCode;

        public TErrorCodeEnumType ErrorCode {
            get { return errorCode; }
        }

        public ServerError(TErrorCodeEnumType errorCode, string message) : base(message) {
            this.errorCode = errorCode;
        }
    }
}
