/*
 * Defines what a client sends to authenticate: credentials, which console kind is connecting, an
 * identifier and name for the computer, and a flag about sessions elsewhere. ComputerId is checked
 * in its setter, so an oversized array fails as soon as it is assigned, including when the
 * serializer fills the property from an incoming message.
 */
using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts
{
    [DataContract]
    public enum ConsoleType
    {
        [EnumMember]
        MRC = 0,
        [EnumMember]
        DRS = 1,
        [EnumMember]
        MG = 2
    }

    [DataContract]
    public class AuthenticateInput
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public ConsoleType ConsoleType { get; set; }

        /// <summary>
        /// Upper bound on ComputerId length in bytes.
        /// </summary>
        private const int MaxComputerIdLenght = 20;

        private byte[] computerId;
        [DataMember]
        public byte[] ComputerId
        {
            get
            {
                return computerId;
            }
            set
            {
                // Null is accepted; a 20-byte array is stored and a 21-byte array throws.
                if (value != null && value.Length > MaxComputerIdLenght)
                {
                    throw new ArgumentOutOfRangeException(string.Format("ComputerId length should be less or equal {0}", MaxComputerIdLenght)); 
                }
                
                computerId = value;
            }
        }

        [DataMember]
        public string ComputerName { get; set;}

        [DataMember]
        public bool CloseAllSessionsOnAnotherComputers { get; set; }
    }
}
