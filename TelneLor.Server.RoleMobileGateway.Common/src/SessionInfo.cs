/*
 * Holds one gateway session: its identity, client address, UTC timestamps, target, byte counts, a
 * free-form dictionary and two one-shot events. It derives from EventArgs, so it can be passed to
 * event handlers. The byte counts are snapshots taken from the session's performance counters by
 * UpdateBytesSent. Clone refreshes those counts first and then copies them.
 */
using System.Collections.Generic;
using TelneLor.Server.RoleMobileGateway.Common.Util;

namespace TelneLor.Server.RoleMobileGateway.Common
{
  public class SessionInfo : System.EventArgs
  {
    private System.Guid _id = System.Guid.Empty;
    private string _userloginname = string.Empty;
    private string _clientipaddress = string.Empty;
    private System.DateTime _creationtime = System.DateTime.UtcNow;
    private System.DateTime _lastusedbyclienttime= System.DateTime.UtcNow;
    private string _targetname = string.Empty;
    private long _bytesSentToAgent = 0;
    private long _bytesSentToClient = 0;
    /// <summary>
    /// Clone does not copy this dictionary. A clone starts with its own empty one.
    /// </summary>
    private readonly Dictionary<string, object> _sessionSpecificInfo = new Dictionary<string, object>();
    private readonly EventWrapper<SessionInfo> _eventCancelRequested;
    private readonly EventWrapper<SessionInfo>.OnSetHandler _onSetHandler;
    private readonly EventWrapper<SessionInfo> _eventAgentThreadComplete;

    /// <summary>
    /// The handler is subscribed only to CancelRequested, not to AgentThreadComplete. It is stored
    /// so that Clone can subscribe its copy in the same way.
    /// </summary>
    public SessionInfo(System.Guid sessionid,string userloginname,EventWrapper<SessionInfo>.OnSetHandler onSetHandler ) 
    {
      _id = sessionid;
      _userloginname = userloginname;
      _eventCancelRequested = new EventWrapper<SessionInfo>(this);
      _eventCancelRequested.OnSet += onSetHandler;
      
      
      _onSetHandler = onSetHandler;
      _eventAgentThreadComplete = new EventWrapper<SessionInfo>(this);
      
      
      
    }

    /// <summary>
    /// Shallow clone
    /// </summary> 
    public SessionInfo Clone()
    {
        // Counters are refreshed first, so the copy carries the current byte totals. The clone
        // gets new event objects, so setting an event on the original does not release anyone
        // waiting on the clone's events.
        UpdateBytesSent();

        SessionInfo clonedSessionInfo = new SessionInfo(ID, _userloginname, _onSetHandler);
        clonedSessionInfo._clientipaddress = _clientipaddress;
        clonedSessionInfo._creationtime = _creationtime;
        clonedSessionInfo._lastusedbyclienttime = _lastusedbyclienttime;
        clonedSessionInfo._targetname = _targetname;

        clonedSessionInfo._bytesSentToClient = _bytesSentToClient;
        clonedSessionInfo._bytesSentToAgent = _bytesSentToAgent;

        return clonedSessionInfo;
    }

    public EventWrapper<SessionInfo> CancelRequested
    {
      get { return _eventCancelRequested; }
    }
    public EventWrapper<SessionInfo> AgentThreadComplete
    {
      get { return _eventAgentThreadComplete; }
    }
    public System.DateTime CreationDate 
    {
      get { return _creationtime; }
    }
    public System.DateTime LastCommunicationByClient
    {
      get { return _lastusedbyclienttime; }
      set { _lastusedbyclienttime = value; }
    }
    public string ClientIPAddress 
    {
    get { return _clientipaddress; }
    set { _clientipaddress = value; }
    }
    public string TargetName
    {
      get { return _targetname; }
      set { _targetname = value; }
    }
    public System.Guid ID 
    {
      get { return _id; }
    }
    public string UserLoginName
    {
      get { return _userloginname; }
    }
    public Dictionary<string, object> SessionSpecificInfo
    {
      get { return _sessionSpecificInfo; }
    }

    public long BytesSentToClient
    {
        get { return _bytesSentToClient; }
    }

    public long BytesSentToAgent
    {
        get { return _bytesSentToAgent; }
    }

    public void UpdateBytesSent()
    {
        // A session with an empty ID never touches the performance counters, and both counts are
        // reset to 0.
        if (_id == System.Guid.Empty)
        {
            _bytesSentToClient = _bytesSentToAgent = 0;
            return;
        }
        // Reading Instance creates the singleton and the totals set if they do not exist yet.
        GatewayPerfMonInstance pmi = GatewayPerfMonCounters.Instance.GetSessionInstance(_id);
        // No counter set is registered for this ID, for example after DeletePerformanceCounters.
        // The previous counts are kept.
        if (pmi != null)
        {
            _bytesSentToClient = pmi.GetValue(GatewayPerfMonInstance.CounterNames.BytesToClient);
            _bytesSentToAgent = pmi.GetValue(GatewayPerfMonInstance.CounterNames.BytesToAgent);
        }
    }
  }
}
