/*
 * SyncGroup is a CSLA editable business object that links a sync source to an LDAP group and the
 * license type its users receive. Static factories go through the CSLA DataPortal, which calls the
 * matching DataPortal_* method here, and each of those gets the sync group DAL from the service
 * provider. On fetch, InitializeFrom is handed to the DAL as a row callback and sets
 * IsInitializedFromReader, which tells GetSyncGroupById whether a row was found. Saving dispatches
 * to DataPortal_Insert for new objects and DataPortal_Update for existing ones.
 */
using Csla;
using Csla.Data;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
  /// <summary>
  /// SyncGroups SyncSource Ad (LDAP) groups belong to.
  /// </summary>
  [Serializable]
  [LicenseCheck("DRSC", true, false, false, false, false)]
  [LicenseCheck("DMRCC", true, false, false, false, false)]
  public sealed class SyncGroup : Csla.BusinessBase<SyncGroup>
  {
    #region Business Methods

    [NonSerialized]
    internal const string TableName = "CentralServer_SyncGroups";
    [NonSerialized]
    private static readonly ISWLogger _log = new TelneLor.Server.Common.SWLogger();

    /// <summary>
    /// Registered managed property; GetProperty and SetProperty route through CSLA's field manager,
    /// so authorization and business rules apply unless BypassPropertyChecks is active.
    /// </summary>
    private static readonly Csla.PropertyInfo<Guid> IDProp = RegisterProperty<Guid>(c => c.ID);
    /// <summary>
    /// Id of sync group.
    /// </summary>
    public Guid ID
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(IDProp); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(IDProp, value); }
    }

    private static readonly Csla.PropertyInfo<Guid> SyncSourceIdProp = RegisterProperty<Guid>(c => c.SyncSourceId);
    /// <summary>
    /// Id of sync source.
    /// </summary>
    public Guid SyncSourceId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(SyncSourceIdProp); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(SyncSourceIdProp, value); }
    }

    private static readonly Csla.PropertyInfo<Guid> GroupLdapIdProp = RegisterProperty<Guid>(c => c.GroupLdapId);
    /// <summary>
    /// Id of LDAP group. Guid.Empty means all users from the domain.
    /// </summary>
    public Guid GroupLdapId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(GroupLdapIdProp); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(GroupLdapIdProp, value); }
    }

    private static readonly Csla.PropertyInfo<string> NameProp = RegisterProperty<string>(c => c.Name);
    /// <summary>
    /// Name of sync group.
    /// </summary>
    public string Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(NameProp); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(NameProp, value); }
    }

    /// <summary>
    /// Held as the enum but stored as an int column, which InitializeFrom validates and the insert
    /// and update calls cast back to int.
    /// </summary>
    private static readonly Csla.PropertyInfo<LicensedUser.UserLicenseType> LicenseTypeProp = RegisterProperty<LicensedUser.UserLicenseType>(c => c.LicenseType);
    /// <summary>
    /// License type subgroup users switches to after sync.
    /// </summary>
    public LicensedUser.UserLicenseType LicenseType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(LicenseTypeProp); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(LicenseTypeProp, value); }
    }

    public override string ToString()
    {
      string s;
      using (BypassPropertyChecks)
      {
        // Values are concatenated with no separators, so the result is one unbroken string of the
        // ID, source ID, LDAP ID, name and license type.
        s = ID.ToString() + SyncSourceId + GroupLdapId + Name + LicenseType;
      }
      return s;
    }

    /// <summary>
    /// Set only at the end of InitializeFrom; it stays false when a fetch receives no row.
    /// </summary>
    private bool IsInitializedFromReader { get; set; }
    #endregion

	#region Factory Methods

    /// <summary>
    /// Required to prevent this class from being instantiated without the Factory method.
    /// </summary>
    private SyncGroup()
    { /* Require use of factory methods */ }

    /// <summary>
    /// Used by SyncGroupList for each row of its reader, so these children are built directly
    /// without the DataPortal.
    /// </summary>
    internal SyncGroup(SafeDataReader dataReader)
    {
      InitializeFrom(dataReader);
    }

    /// <summary>
    /// Returns existing sync group with a particular id value.
    /// </summary>
    /// <returns>
    /// Existing instance of SyncGroup with a particular Id or null if object with that id was not found.
    /// </returns>
    public static SyncGroup GetSyncGroupById(Guid id)
    {
      // CSLA creates the instance through the private constructor and runs DataPortal_Fetch; if
      // the DAL never calls back, an empty object comes back here.
      var result = DataPortal.Fetch<SyncGroup>(new Criteria(id));
      if (!result.IsInitializedFromReader)
      {
        _log.WarnFormat("SyncGroup with ID [{0}] not found.", id);
        return null;      
      }
      return result;
    }


    private void InitializeFrom(SafeDataReader safeReader)
    {
      // Marking the object old and clean means a later Save issues an update rather than an
      // insert.
      MarkOld();
      MarkClean();
      using (BypassPropertyChecks)
      {
        ID = safeReader.GetGuid("ID");
        SyncSourceId = safeReader.GetGuid("SyncSource_ID");
        GroupLdapId = safeReader.GetGuid("GroupLdap_ID");
        Name = safeReader.GetString("Name");
        var licenseType = safeReader.GetInt32("LicenseType");
        // An integer with no matching enum member throws, which aborts the fetch or the whole list
        // load instead of producing an undefined license value.
        if (!Enum.IsDefined(typeof(LicensedUser.UserLicenseType), licenseType))
        {
          throw new InvalidEnumArgumentException(string.Format("Invalid LicenseType value: {0}", licenseType));
        }
        LicenseType = (LicensedUser.UserLicenseType)licenseType;
        IsInitializedFromReader = true;
        _log.DebugFormat("Central Server: InitializeFrom() SyncGroup ID: [{0}] SyncSource_ID: [{1}] GroupLdap_ID: [{2}] Name: [{3}] LicenseType: [{4}]", ID, SyncSourceId, GroupLdapId, Name, LicenseType);  
      }
    }

    /// <summary>
    /// The group is only built in memory here; nothing reaches the database until the returned
    /// object is saved.
    /// </summary>
    public static SyncGroup NewSyncGroup(Guid syncSource, Guid groupLdap, string name, LicensedUser.UserLicenseType licenseType)
    {

      _log.DebugFormat("Central Server: NewSyncGroup () syncSource: [{0}] groupLdap: [{1}] name: [{2}] licenseType: [{3}]",
        syncSource, groupLdap, name, licenseType);  

      // DataPortal_Create is marked RunLocal, so this runs in the calling process and only assigns
      // the new ID.
      var syncGroup = DataPortal.Create<SyncGroup>();
      syncGroup.MarkNew();
      using (syncGroup.BypassPropertyChecks)
      {
        syncGroup.SyncSourceId = syncSource;
        syncGroup.GroupLdapId = groupLdap;
        syncGroup.Name = name;
        syncGroup.LicenseType = licenseType;
      }
      return syncGroup;
    }

    [RunLocal]
    protected override void DataPortal_Create()
    {
      // LoadProperty stores the value without rule or authorization checks; each created group
      // gets a fresh Guid.
      LoadProperty(IDProp, Guid.NewGuid());
    }

    #endregion

    #region Data Access

    private void DataPortal_Fetch(Criteria criteria)
    {
      _log.DebugFormat("Fetching SynGroup with ID [{0}]", criteria.ID);
      var dal = ServiceProvider.GetOrRegisterObject<ISyncGroupDAL, SyncGroupDAL>();
      // InitializeFrom is passed as the callback that receives the row reader for this ID.
      dal.GetById(criteria.ID, InitializeFrom);
    }

    protected override void DataPortal_Insert()
    {
      _log.DebugFormat("Inserting SyncGroup with ID [{0}]", ID);
      var dal = ServiceProvider.GetOrRegisterObject<ISyncGroupDAL, SyncGroupDAL>();

      // The insert result is already a success flag, while update and delete return counts
      // compared with zero.
      var result = dal.Create(ID, SyncSourceId, GroupLdapId, Name, (int)LicenseType);
      LogDalResult("Inserting new", ID, result);
    }

    protected override void DataPortal_Update()
    {
      _log.DebugFormat("Updating SynGroup with ID [{0}]", ID);
      var dal = ServiceProvider.GetOrRegisterObject<ISyncGroupDAL, SyncGroupDAL>();

      // Only Name and LicenseType are written, so changing SyncSourceId or GroupLdapId on an
      // existing group is not persisted.
      var result = dal.Update(ID, Name, (int)LicenseType);

      LogDalResult("Updating", ID, result > 0);
    }

    private void DataPortal_Delete(Criteria criteria)
    {
      _log.DebugFormat("Deleting SynGroup with ID [{0}]", criteria.ID);
      var dal = ServiceProvider.GetOrRegisterObject<ISyncGroupDAL, SyncGroupDAL>();
      var result = dal.Delete(criteria.ID);
      // A count of zero, for example when the ID has no row, is logged as a failed delete.
      LogDalResult("Deleting", criteria.ID, result > 0);
    }

    /// <summary>
    /// Deletes existing sync group with a particular id value.
    /// </summary>
    public static void DeleteSyncGroupById(Guid id)
    {
      _log.DebugFormat("Deleting SynGroup with ID [{0}]", id);
      // CSLA routes this criteria to the private DataPortal_Delete above.
      DataPortal.Delete<SyncGroup>(new Criteria(id));
    }

    /// <summary>
    /// On success only a debug line is written; on failure the message goes to both the logger and
    /// the event log, under the database connection error event ID.
    /// </summary>
    private void LogDalResult(string operationName, Guid id, bool operationSucceeded)
    {
      if (operationSucceeded)
      {
        var msg = string.Format("{0} SyncGroup with ID [{1}] to database has been successfull.", operationName, id);
        _log.Debug(msg);
        return;
      }
      var msgError = string.Format("Error {0} SyncGroup [{1}] to database.", operationName, id);
      _log.WarnFormat(msgError);
      TelneLor.Server.Common.EventLogger.EventLogger.Instance.LogWarning(msgError, TelneLor.Server.Common.EventLogger.EventLogger.EventId.W2010_Db_ConnectionError);

    }
    #endregion

    /// <summary>
    /// Serializable so the ID can travel to a remote data portal; fetch and delete both identify
    /// the group through it.
    /// </summary>
    [Serializable]
    public class Criteria
    {
      public Guid ID { get; private set; }
      public Criteria(Guid id)
      {
        this.ID = id;
      }
    }
  }
}
