/*
 * Declares the protobuf-net contracts for messages between the server and agents. Each payload
 * class wraps one required field under number 1. Two envelopes, AgentCompositeMessage from agents
 * and ServerCompositeMessage from the server, each carry a required type enum plus one optional
 * slot per payload kind. A message is built by setting type, filling the slot whose name matches
 * it, and encoding the envelope; after decoding, only the slots that were sent are non-null. Every
 * class implements IExtensible, so fields it does not know are kept rather than dropped.
 */
namespace TelneLor.Server.RoleOTIProxy.Common.SignalR.ProtoBuf
{
	 /// <summary>
	 /// Serializable is separate from the protobuf contract; it also lets these types pass through
	 /// .NET binary serialization.
	 /// </summary>
	 [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"DoorBellProtoVersion")]
  /// <summary>
  /// Version of proto messages protocol
  /// Server returns to an agent a supported version of protocol to use
  /// </summary>
  public  class DoorBellProtoVersion : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Defaults to 0 until set; because the member is required, protobuf-net writes it even when it
    /// is 0.
    /// </summary>
    private int _version;
    /// <summary>
    /// Holds fields this contract does not define, so they survive a decode followed by a
    /// re-encode; the extensionObject in every class here serves the same purpose.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Field number 1, not the name, is the wire identity; e.g. version 2 encodes as bytes 08 02
    /// (field 1 with varint type, then 2), so renumbering breaks peers built on the old schema.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"version", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public  int version
    {
      get { return _version; }
      set { _version = value; }
    }
    /// <summary>
    /// The explicit implementation keeps this hook off the public members;
    /// Extensible.GetExtensionObject creates the store only when createIfMissing is true.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"AgentIdentification")]
  /// <summary>
  /// An agent figures its identification
  /// </summary>
  public  class AgentIdentification : global::ProtoBuf.IExtensible
  {
    private string _computer_name;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Encoded as a length-prefixed UTF-8 string; e.g. "PC1" becomes 0A 03 50 43 31, where 0A is
    /// field 1 with the length-delimited wire type.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"computer_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public  string computer_name
    {
      get { return _computer_name; }
      set { _computer_name = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"AgentApproval")]
  /// <summary>
  /// Ticket that can be presented to the Proxy via OtiURL
  /// and that will authorize an agent remote control using that ticket
  /// </summary>
  public  class AgentApproval : global::ProtoBuf.IExtensible
  {
    private string _approval_ticket;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Uses the same string encoding as computer_name; this class carries the ticket text without
    /// checking its format.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"approval_ticket", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public  string approval_ticket
    {
      get { return _approval_ticket; }
      set { _approval_ticket = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"SetAgentID")]
  /// <summary>
  /// Sets ID of an agent or session. By the server.
  /// </summary>
  public  class SetAgentID : global::ProtoBuf.IExtensible
  {
    private string _agent_id;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Field 1 again: field numbering is per message, so this does not clash with the field 1 of
    /// other classes.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"agent_id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public  string agent_id
    {
      get { return _agent_id; }
      set { _agent_id = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"SetAgentApproval")]
  /// <summary>
  /// Sets status of flag "IsApproved". By the Server
  /// </summary>
  public  class SetAgentApproval : global::ProtoBuf.IExtensible
  {
    private bool _is_approved;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// A bool is a varint of 0 or 1; because the field is required, false is still written as 08 00
    /// rather than left out.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"is_approved", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public  bool is_approved
    {
      get { return _is_approved; }
      set { _is_approved = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"SetCertificate")]
  /// <summary>
  /// Notification about a client id certificate issued by the Proxy Server. By the server.
  /// </summary>
  public  class SetCertificate : global::ProtoBuf.IExtensible
  {
    private string _client_certificate;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Carried as a plain string; this class does not parse or check the certificate content.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"client_certificate", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public  string client_certificate
    {
      get { return _client_certificate; }
      set { _client_certificate = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"ServerError")]
  /// <summary>
  /// An error generated by the Server
  /// </summary>
  public  class ServerError : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Values start at 1, so a new ServerError holds 0 in _error_code, which matches no member; set
    /// error_code before sending.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"TelnoNiaErrorCode")]
    public enum TelnoNiaErrorCode
    {
            
      [global::ProtoBuf.ProtoEnum(Name = @"TELNONIA_UNKNOWN_ERROR", Value = 1)]
      TELNONIA_UNKNOWN_ERROR = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"TELNONIA_REGISTRATION_ERROR", Value = 2)]
      TELNONIA_REGISTRATION_ERROR = 2,
            
      [global::ProtoBuf.ProtoEnum(Name = @"AGENT_APPROVAL_ERROR", Value = 3)]
      AGENT_APPROVAL_ERROR = 3
    }

    private ServerError.TelnoNiaErrorCode _error_code;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Enums are sent as their integer value; e.g. AGENT_APPROVAL_ERROR encodes as 08 03.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"error_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public  ServerError.TelnoNiaErrorCode error_code
    {
      get { return _error_code; }
      set { _error_code = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"AgentError")]
  /// <summary>
  /// An error generated by an agent
  /// </summary>
  public  class AgentError : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// As with the server codes, numbering starts at 1, so an unset error_code is 0 and names no
    /// member.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"DWAgentErrorCode")]
    public enum DWAgentErrorCode
    {
            
      [global::ProtoBuf.ProtoEnum(Name = @"DWAGENT_UNKNOWN_ERROR", Value = 1)]
      DWAGENT_UNKNOWN_ERROR = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"DWAGENT_INSESSION_ERROR", Value = 2)]
      DWAGENT_INSESSION_ERROR = 2
    }

    private AgentError.DWAgentErrorCode _error_code;
    private global::ProtoBuf.IExtension extensionObject;

    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"error_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public  AgentError.DWAgentErrorCode error_code
    {
      get { return _error_code; }
      set { _error_code = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }


  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"ConnectOTI")]
  /// <summary>
  /// OtiURL which from there an agent can fetch ticket entity and establish a remote control.
  /// </summary>
  public  class ConnectOTI : global::ProtoBuf.IExtensible
  {
    private string _oti_url;
    private global::ProtoBuf.IExtension extensionObject;

    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"oti_url", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public  string oti_url
    {
      get { return _oti_url; }
      set { _oti_url = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"DisconnectAgent")]
  /// <summary>
  /// Sent a server to agent to notify him about disconnecting event.
  /// </summary>
  public  class DisconnectAgent : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// UNKNOWN is 1, not 0, so a new DisconnectAgent whose reason is never set carries 0 rather
    /// than UNKNOWN.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"DisconnectReason")]
    public enum DisconnectReason
    {
            
      [global::ProtoBuf.ProtoEnum(Name = @"UNKNOWN", Value = 1)]
      UNKNOWN = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"AGENT_REMOVED", Value = 2)]
      AGENT_REMOVED = 2,
            
      [global::ProtoBuf.ProtoEnum(Name = @"AGENT_BLOCKED", Value = 3)]
      AGENT_BLOCKED = 3,
            
      [global::ProtoBuf.ProtoEnum(Name = @"LONGPOLL_DOWN", Value = 4)]
      LONGPOLL_DOWN = 4
    }

    private DisconnectAgent.DisconnectReason _reason;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Sent as its integer value; e.g. LONGPOLL_DOWN encodes as 08 04.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"reason", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public  DisconnectAgent.DisconnectReason reason
    {
      get { return _reason; }
      set { _reason = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"AgentCompositeMessage")]
  /// <summary>
  /// Communication message from an agent to a server
  /// </summary>
  public  class AgentCompositeMessage : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Each value matches one optional slot below by name: VERSION to version, AGENT_IDENT to
    /// agent_ident, APPROVAL to approval, AGENT_ERROR to agent_error. Each value is one less than
    /// its slot's field number. These classes do not enforce the match, so the sender must fill the
    /// slot that its type names.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"Type")]
    public enum Type
    {
            
      [global::ProtoBuf.ProtoEnum(Name = @"VERSION", Value = 1)]
      VERSION = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"AGENT_IDENT", Value = 2)]
      AGENT_IDENT = 2,
            
      [global::ProtoBuf.ProtoEnum(Name = @"APPROVAL", Value = 3)]
      APPROVAL = 3,
            
      [global::ProtoBuf.ProtoEnum(Name = @"AGENT_ERROR", Value = 4)]
      AGENT_ERROR = 4
    }

    private AgentCompositeMessage.Type _type;
    /// <summary>
    /// Slots start null, and a null slot is left out of the encoding; nothing here stops several
    /// slots from being set, and then all of them are written.
    /// </summary>
    private DoorBellProtoVersion _version = null;
    private AgentIdentification _agent_ident = null;
    private AgentApproval _approval = null;
    private AgentError _agent_error = null;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// Required and numbered first, so type is always present; its enum has no zero member, so
    /// leaving it unset sends 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public  AgentCompositeMessage.Type type
    {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// Sub-messages are length-delimited; e.g. a version of 2 in this slot encodes as 12 02 08 02,
    /// meaning the tag of field 2, a length of 2, then the inner message.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"version", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  DoorBellProtoVersion version
    {
      get { return _version; }
      set { _version = value; }
    }
    /// <summary>
    /// Field 3 uses tag byte 1A, followed by the length of the encoded identification.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"agent_ident", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  AgentIdentification agent_ident
    {
      get { return _agent_ident; }
      set { _agent_ident = value; }
    }
    /// <summary>
    /// Field 4 uses tag byte 22.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"approval", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  AgentApproval approval
    {
      get { return _approval; }
      set { _approval = value; }
    }
    /// <summary>
    /// Field 5 uses tag byte 2A and matches type AGENT_ERROR by name.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"agent_error", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  AgentError agent_error
    {
      get { return _agent_error; }
      set { _agent_error = value; }
    }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [System.Serializable()]
  [global::ProtoBuf.ProtoContract(Name = @"ServerCompositeMessage")]
  /// <summary>
  /// Communication message from the Server to an agent
  /// </summary>
  public  class ServerCompositeMessage : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Enum values are not field numbers: each value is one less than the field number of its
    /// matching slot; e.g. SET_APPROVAL is 4 but agent_approval is field 5.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"Type")]
    public enum Type
    {
            
      /// <summary>
      /// VERSION reuses DoorBellProtoVersion, the same payload type the agent envelope carries.
      /// </summary>
      [global::ProtoBuf.ProtoEnum(Name = @"VERSION", Value = 1)]
      VERSION = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"SET_ID", Value = 2)]
      SET_ID = 2,
            
      [global::ProtoBuf.ProtoEnum(Name = @"SERVER_ERROR", Value = 3)]
      SERVER_ERROR = 3,
            
      [global::ProtoBuf.ProtoEnum(Name = @"SET_APPROVAL", Value = 4)]
      SET_APPROVAL = 4,
            
      [global::ProtoBuf.ProtoEnum(Name = @"SET_CERT", Value = 5)]
      SET_CERT = 5,
            
      [global::ProtoBuf.ProtoEnum(Name = @"CONNECT_OTI", Value = 6)]
      CONNECT_OTI = 6,
            
      [global::ProtoBuf.ProtoEnum(Name = @"DISCONNECT_AGENT", Value = 7)]
      DISCONNECT_AGENT = 7
    }

    private ServerCompositeMessage.Type _type;
    private DoorBellProtoVersion _version = null;
    /// <summary>
    /// Slot names differ from the type names here: SET_ID matches new_agent_id and SET_APPROVAL
    /// matches agent_approval.
    /// </summary>
    private SetAgentID _new_agent_id = null;
    private ServerError _server_error = null;
    private SetAgentApproval _agent_approval = null;
    private SetCertificate _set_cert = null;
    private ConnectOTI _connect_oti = null;
    private DisconnectAgent _disconnect_agent = null;
    private global::ProtoBuf.IExtension extensionObject;

    /// <summary>
    /// As on the agent side, type is required and is written even when left unset as 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public  ServerCompositeMessage.Type type
    {
      get { return _type; }
      set { _type = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"version", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  DoorBellProtoVersion version
    {
      get { return _version; }
      set { _version = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"new_agent_id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  SetAgentID new_agent_id
    {
      get { return _new_agent_id; }
      set { _new_agent_id = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"server_error", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  ServerError server_error
    {
      get { return _server_error; }
      set { _server_error = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"agent_approval", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  SetAgentApproval agent_approval
    {
      get { return _agent_approval; }
      set { _agent_approval = value; }
    }
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"set_cert", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  SetCertificate set_cert
    {
      get { return _set_cert; }
      set { _set_cert = value; }
    }
    /// <summary>
    /// Field 7 uses tag byte 3A and carries the OTI URL for type CONNECT_OTI.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"connect_oti", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  ConnectOTI connect_oti
    {
      get { return _connect_oti; }
      set { _connect_oti = value; }
    }
    /// <summary>
    /// Highest field number, 8, with tag byte 42, paired with type DISCONNECT_AGENT.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"disconnect_agent", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public  DisconnectAgent disconnect_agent
    {
      get { return _disconnect_agent; }
      set { _disconnect_agent = value; }
    }
    /// <summary>
    /// As in every class here, fields unknown to this contract, e.g. from a peer with a newer
    /// schema, are kept in extensionObject.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
}
