/*
 * Holds one agent's data as a plain object that protobuf can serialize, filled from a database row
 * by the reader constructor. Every public property is a protobuf field, but XML serialization
 * carries only ID and ComputerName. Nullable columns become null, and Status is checked against
 * the enum before it is cast.
 */
using System;
using System.Text;
using Csla.Data;
using ProtoBuf;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Serializable]
    public class UnattendedAgentDTO
    {
        public Guid ID { get; set; }
        public String ComputerName { get; set; }
        [XmlIgnore]
        public bool IsOnline { get; set; }
        [XmlIgnore]
        public UnattendedAgent.AgentStatus Status { get; set; }
        [XmlIgnore]
        public string CertificateThumbprint { get; set; }
        
        [XmlIgnore]
        public bool MarkedAsDeleted { get; set; }
        [XmlIgnore]
        public DateTime? MarkedAsDeletedDate { get; set; }
        [XmlIgnore]
        public DateTime? LastSeenDate { get; set; }
        [XmlIgnore]
        public DateTime? LastInSessionDate { get; set; }
        [XmlIgnore]
        public string LastInSessionTechName { get; set; }
        [XmlIgnore]
        public string LastInSessionUserName { get; set; }

        /// <summary>
        /// Protobuf creates instances through this constructor and then fills the fields.
        /// </summary>
        public UnattendedAgentDTO() { /* Required by ProtoBuf */ }
        
        public UnattendedAgentDTO(SafeDataReader safeReader)
        {
            ID = safeReader.GetGuid("ID");
            ComputerName = safeReader.GetString("ComputerName");
            // Online state comes from UnattendedAgent rather than from the row, so each DTO built
            // here makes one lookup by ID.
            IsOnline = UnattendedAgent.GetAgentOnlineStatusById(ID);
            CertificateThumbprint = safeReader.GetString("CertificateThumbprint");
            MarkedAsDeleted = safeReader.GetBoolean("MarkedAsDeleted");

            // DBNull becomes null rather than a default DateTime, so a missing date stays
            // distinguishable.
            MarkedAsDeletedDate = safeReader.IsDBNull("MarkedAsDeletedDate") ? (DateTime?) null : safeReader.GetDateTime("MarkedAsDeletedDate");
            LastSeenDate = safeReader.IsDBNull("LastSeenDate") ? (DateTime?) null : safeReader.GetDateTime("LastSeenDate");

            int status = safeReader.GetInt32("Status");

            // A stored number with no matching AgentStatus member throws, so no undefined status
            // value is ever assigned.
            if (!Enum.IsDefined(typeof(UnattendedAgent.AgentStatus), status))
                throw new InvalidEnumArgumentException(string.Format("Invalid AgentStatus value: {0}", status));
            
            Status = (UnattendedAgent.AgentStatus)status;

            LastInSessionDate = safeReader.IsDBNull("LastInSessionDate") ? (DateTime?) null : safeReader.GetDateTime("LastInSessionDate");
            // String columns also map DBNull to null, not to an empty string.
            LastInSessionTechName = safeReader.IsDBNull("LastInSessionTechName") ? null : safeReader.GetString("LastInSessionTechName");
            LastInSessionUserName = safeReader.IsDBNull("LastInSessionUserName") ? null : safeReader.GetString("LastInSessionUserName");
        }
    }
}
