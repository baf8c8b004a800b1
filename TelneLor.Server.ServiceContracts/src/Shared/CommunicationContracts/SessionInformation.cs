/*
 * Describes an acquired OTI session as returned by AcquireOtiSession and
 * AcquireUnattendedOtiSession. It carries the session id, a web connection URL, an agent download
 * URL, a TCP server address and port, an agent connectivity status and a proxy host address. Each
 * public property is a plain accessor over its private field, with no checks. DataMember sits on
 * the properties, so the serializer reads and writes through them and the field names never reach
 * the wire.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.ServiceContracts.Shared.CommunicationContracts
{
    [DataContract]
    public class SessionInformation
    {
        private string _sessionId;
        
        private string _webConnectionUrl;

        private string _agentDownloadUrl;

        private string _tcpServerAddress;

        /// <summary>
        /// Stays 0 when unset; no port range is checked.
        /// </summary>
        private int _tcpServerPort;

        /// <summary>
        /// Raw int with no enum in this contract that defines its values.
        /// </summary>
        private int _agentConnectivityStatus;

        private string _otiProxyHostAddress;
        
        [DataMember]
        public string SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        [DataMember]
        public int AgentConnectivityStatus
        {
            get { return _agentConnectivityStatus; }
            set { _agentConnectivityStatus = value; }
        }

        [DataMember]
        public string WebConnectionUrl
        {
            get
            {
                return _webConnectionUrl;
            }
            set
            {
                _webConnectionUrl = value;
            }
        }

        [DataMember]
        public string AgentDownloadUrl
        {
            get
            {
                return _agentDownloadUrl;
            }
            set
            {
                _agentDownloadUrl = value;
            }
        }

        [DataMember]
        public string TcpServerAddress
        {
            get
            {
                return _tcpServerAddress;
            }
            set
            {
                _tcpServerAddress = value;
            }
        }

        [DataMember]
        public int TcpServerPort
        {
            get
            {
                return _tcpServerPort;
            }
            set
            {
                _tcpServerPort = value;
            }
        }

        [DataMember]
        public string OtiProxyHostAddress
        {
            get
            {
                return _otiProxyHostAddress;
            }
            set
            {
                _otiProxyHostAddress = value;
            }
        }
    }
}
