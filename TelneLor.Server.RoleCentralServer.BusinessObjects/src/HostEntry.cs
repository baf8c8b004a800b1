using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Runtime.CompilerServices;
using System.Security;
using Csla;
using TelneLor.Server;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.Strings;
using Newtonsoft.Json;
using ServiceProvider = TelneLor.Server.Common.ServiceProvider;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects {
  /// <summary>
  /// This business object class maps to the Host Entry (host) table.
  /// </summary>
  [Serializable]
  [LicenseCheck("DRSC", false, false, false, false, false)]
  [LicenseCheck("DMRCC", false, false, false, false, false)]
  public class HostEntry : BusinessBase<HostEntry> {
    #region Constructors and Destructor

    /// <summary>
    /// Creates a new <see cref="HostEntry"/> object from an <see cref="IDataReader"/> record.
    /// </summary>
    /// <param name="reader">DataReader with host record fields of a host.</param>
    internal HostEntry(IDataReader reader)
      : this() {
      InitializeFrom(reader);
    }
    #endregion Constructors and Destructor

    #region Identification Properties and Methods

    #region Constants

    /// <summary>
    /// Max length for <see cref="HostName"/>
    /// </summary>
    [NonSerialized]
    public static readonly int MaxHostNameLength = 128;

    /// <summary>
    /// Max length for <see cref="DisplayName"/>
    /// </summary>
    [NonSerialized]
    public static readonly int MaxDisplayNameLength = 128;

    /// <summary>
    /// Max length for <see cref="IpAddress"/>
    /// </summary>
    [NonSerialized]
    public static readonly int MaxIPAddressLength = 32;

    /// <summary>
    /// The host entry table name in the central server database.
    /// </summary>
    internal const string TableName = "CentralServer_HostEntries";
    #endregion

    #region HostId Property

    /// <summary>
    /// Bindable HostId property for the <see cref="HostEntry"/>.
    /// </summary>
    private static readonly PropertyInfo<Guid> HostIdProp =
        RegisterProperty<Guid>(c => c.HostId);

    /// <summary>
    /// Gets the HostId for the host.
    /// </summary>
    public Guid HostId {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(HostIdProp, Csla.Security.NoAccessBehavior.ThrowException); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { SetProperty(HostIdProp, value, Csla.Security.NoAccessBehavior.ThrowException); }
    }

    #endregion HostId Property

    #region ParentId Property

    /// <summary>
    /// Bindable ParentId property for the <see cref="HostEntry"/>.
    /// </summary>
    private static readonly PropertyInfo<Guid> ParentIdProp =
        RegisterProperty<Guid>(c => c.ParentId);

    /// <summary>
    /// Gets or sets the ParentId for the host.
    /// </summary>
    public Guid ParentId {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(ParentIdProp, Csla.Security.NoAccessBehavior.ThrowException); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { SetProperty(ParentIdProp, value, Csla.Security.NoAccessBehavior.ThrowException); }
    }
    #endregion

    #region DisplayName Property

    /// <summary>
    /// Bindable DisplayName property for the <see cref="HostEntry"/>.
    /// </summary>
    private static readonly PropertyInfo<string> DisplayNameProp =
        RegisterProperty<string>(c => c.DisplayName);

    /// <summary>
    /// Gets or sets the display name for the host.
    /// </summary>
    public string DisplayName {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(DisplayNameProp, Csla.Security.NoAccessBehavior.ThrowException); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(DisplayNameProp, value, Csla.Security.NoAccessBehavior.ThrowException); }
    }
    #endregion

    #region HostName Property

    /// <summary>
    /// Bindable HostName property for the <see cref="HostEntry"/>.
    /// </summary>
    private static readonly PropertyInfo<string> HostNameProp =
        RegisterProperty<string>(c => c.HostName);

    /// <summary>
    /// Gets or sets the host name for the host.
    /// </summary>
    public string HostName {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(HostNameProp, Csla.Security.NoAccessBehavior.ThrowException); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(HostNameProp, value, Csla.Security.NoAccessBehavior.ThrowException); }
    }
    #endregion

    #region IpAddress Property

    /// <summary>
    /// Bindable IpAddress property for the <see cref="HostEntry"/>.
    /// </summary>
    private static readonly PropertyInfo<string> IpAddressProp =
        RegisterProperty<string>(c => c.IpAddress);

    /// <summary>
    /// Gets or sets the IpAddress for the host.
    /// </summary>
    public string IpAddress {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(IpAddressProp, Csla.Security.NoAccessBehavior.ThrowException); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(IpAddressProp, value, Csla.Security.NoAccessBehavior.ThrowException); }
    }
    #endregion

    #region Protocol Property

    /// <summary>
    /// Bindable Protocol property for the <see cref="HostEntry"/>.
    /// </summary>
    private static readonly PropertyInfo<HostProtocolType> ProtocolProp =
        RegisterProperty<HostProtocolType>(c => c.Protocol);

    /// <summary>
    /// Gets or sets the protocol (MRC, KVM, RDP, VNC) of the host.
    /// </summary>
    public HostProtocolType Protocol {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(ProtocolProp, Csla.Security.NoAccessBehavior.ThrowException); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { SetProperty(ProtocolProp, value, Csla.Security.NoAccessBehavior.ThrowException); }
    }
    #endregion

    #region UnattendedId Property

    /// <summary>
    /// Bindable UnattendedId property for the <see cref="HostEntry"/>.
    /// </summary>
    private static readonly PropertyInfo<Guid?> UnattendedIdProp =
        RegisterProperty<Guid?>(c => c.UnattendedId);

    /// <summary>
    /// Gets or sets the UnattendedId for the host.
    /// </summary>
    public Guid? UnattendedId {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return GetProperty(UnattendedIdProp, Csla.Security.NoAccessBehavior.ThrowException); }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { SetProperty(UnattendedIdProp, value, Csla.Security.NoAccessBehavior.ThrowException); }
    }
    #endregion

    /// <summary>
    /// Validation rule for a possibly valid host name field value.
    /// </summary>
    /// <param name="value">Value of the the host name field</param>
    /// <param name="validationMessages">A validation rule message, if any, is inserted into this list.</param>
    /// <returns><c>true</c> if value is valid, <c>false</c> otherwise.</returns>
    public static bool IsValidForHostNameField(string value, IList<string> validationMessages) {
      // Null, empty, or longer than 128 characters is rejected before the format checks run.
      var isValid = !string.IsNullOrEmpty(value) && value.Length <= MaxHostNameLength;

      // Accepts any one of four forms: host name, computer account name, IPv4 or IPv6 address.
      isValid = isValid && (ValidationHelper.ValidateHostName(value) ||
                            ValidationHelper.ValidateAdComputerSamAccountName(value) ||
                            ValidationHelper.ValidateIPv4(value) ||
                            ValidationHelper.ValidateIPv6(value));
      return isValid;
    }

    /// <summary>
    /// Only HostName has a validation rule; DisplayName and IpAddress lengths are not checked here.
    /// </summary>
    protected override void AddBusinessRules() {
      BusinessRules.AddRule(new CustomPropertyValidationRule<string>(HostNameProp, IsValidForHostNameField));
    }
    #endregion Identification Properties and Methods

    #region Data Access

    #region Methods

    /// <summary>
    /// Fetches the entry and its parent folder and throws the same handled error if either is
    /// missing. An empty HostId means the fetch found no row.
    /// </summary>
    private static HostEntry ValidateHostEntry(Guid hostId) {
      HostEntry hostEntry = DataPortal.Fetch<HostEntry>(hostId);

      if (hostEntry.HostId.Equals(Guid.Empty)) {
        throw new HandledException(Strings.Resources.DWLIBCODE_LK0_10);
      }

      // The parent folder must exist too, so entries whose folder is gone cannot be deleted,
      // copied or moved through these methods.
      HostList hostList = DataPortal.Fetch<HostList>(new HostList.Criteria(hostEntry.ParentId));
      if (hostList.HostListId.Equals(Guid.Empty)) {
        throw new HandledException(Strings.Resources.DWLIBCODE_LK0_10);
      }

      return hostEntry;
    }

    /// <summary>
    /// Loads a <see cref="HostEntry"/> from the model based on <paramref name="hostId" />.
    /// </summary>
    /// <example>Usage: HostEntry mgmtGroup = HostEntry.GetHostEntry(hostId);</example>
    /// <param name="hostId">Id of the host to retrieve.</param>
    /// <returns>
    /// The <see cref="HostEntry"/> object that represents the item requested. If the item could not be 
    /// found, an exception is thrown.
    /// </returns>
    public static HostEntry GetHostEntry(Guid hostId) {
      // Unlike ValidateHostEntry, this does not check for an empty HostId, so a missing entry
      // comes back with empty fields.
      var entry = DataPortal.Fetch<HostEntry>(hostId);
      return entry;
    }

    /// <summary>
    /// Deletes the specified  <paramref name="hostId" /> (as <see cref="HostEntry.HostId" /> string) from 
    /// the database.
    /// </summary>
    /// <example>Usage: <code>HostEntry.DeleteHostEntry(hostId);</code></example>
    /// <param name="hostId">Host Entry Id of the host details to be deleted.</param>
    public static void DeleteHostEntry(Guid hostId) {
      logger.DebugFormat("DeleteHostEntry() hostId [{0}], table {1}", hostId, TableName);
      // The validated object is discarded; only the existence check matters before deleting by id.
      ValidateHostEntry(hostId);

      DeleteHostEntryCommand.DeleteHostEntry(hostId);
    }

    /// <summary>
    /// Copies the specified  <paramref name="hostId" /> (as <see cref="HostEntry.HostId" /> string) from 
    /// the database to the parent specified in <paramref name="parentId"/>.
    /// </summary>
    /// <example>Usage: <code>HostEntry.CopyHostEntry(hostId, parentId);</code></example>
    /// <param name="hostId">Host Entry Id of the host details to be copied.</param>
    /// <param name="parentId">Host Folder Id of the new copy's parent folder.</param>
    public static void CopyHostEntry(Guid hostId, Guid parentId) {
      logger.DebugFormat("CopyHostEntry(...) hostId [{0}], parentHostId [{1}] table {2}", hostId, parentId, TableName);
      var original = ValidateHostEntry(hostId);
      // The copy is written under the given parentId without checking that this folder exists,
      // unlike Move.
      original.Copy(parentId);
    }

    /// <summary>
    /// Copies this host entry to the parent specified in <paramref name="parentId"/>.
    /// </summary>
    /// <example>Usage: <code>original.Copy(parentId);</code></example>
    /// <param name="parentId">Host Folder Id of the new copy's parent folder.</param>
    public void Copy(Guid parentId) {
      logger.DebugFormat("Copy(...) hostId [{0}], parentHostId [{1}] table {2}", this.HostId, parentId, TableName);
      CopyHostEntryCommand.CopyHostEntry(this, parentId);
    }

    /// <summary>
    /// Moves the specified  <paramref name="hostId" /> (as <see cref="HostEntry.HostId" /> string) from 
    /// its the original parent to the parent specified in <paramref name="newParentId"/>.
    /// </summary>
    /// <example>Usage: <code>HostEntry.MoveHostEntry(hostId, parentId);</code></example>
    /// <param name="hostId">Host Entry Id of the host details to be moved.</param>
    /// <param name="newParentId">Host Folder Id of the new copy's parent folder.</param>
    public static void MoveHostEntry(Guid hostId, Guid newParentId) {
      logger.DebugFormat("MoveHostEntry(...) hostId [{0}], newParentId [{1}] table {2}", hostId, newParentId, TableName);
      var original = ValidateHostEntry(hostId);
      original.Move(newParentId);
    }


    /// <summary>
    /// Moves this host entry from its original parent to the parent specified in <paramref name="newParentId"/>.
    /// </summary>
    /// <example>Usage: <code>original.Move(newParentId);</code></example>
    /// <param name="newParentId">Host Folder Id of the new parent folder.</param>
    public void Move(Guid newParentId) {
      logger.DebugFormat("MoveHostEntry(...) hostId [{0}], newParentId [{1}] table {2}", this.HostId, newParentId, TableName);
      MoveHostEntryCommand.MoveHostEntry(this, newParentId);
    }


    #endregion

    #region Methods: CslaDataPortal

    /// <summary>
    /// Creates a new child object in memory only; it is written when its parent saves it through
    /// Child_Insert.
    /// </summary>
    internal static HostEntry NewHostEntry(Guid parentId, string hostName, string displayName, string ipAddress, HostProtocolType protocol, Guid? unattendedId = null) {
      return DataPortal.CreateChild<HostEntry>(new Criteria(parentId, hostName, displayName, ipAddress, protocol, unattendedId));
    }

    /// <summary>
    /// Private constructor that marks the object as a child.
    /// </summary>
    private HostEntry() {
      // Every HostEntry is a child, including fetched ones, so CSLA only saves it through a
      // parent.
      MarkAsChild();
    }

    private void InitializeFrom(IDataReader reader) {
      // Loads values without running rules or authorization, then MarkOld marks the object as
      // existing and unchanged so a later save updates rather than inserts.
      using (BypassPropertyChecks) {
        this.LoadProperty(HostIdProp, reader.GetGuid(reader.GetOrdinal("HostId")));
        this.LoadProperty(ParentIdProp, reader.GetGuid(reader.GetOrdinal("ParentId")));
        // A NULL DisplayName, HostName or IpAddress becomes an empty string, so these properties
        // are never null after a load.
        this.LoadProperty(DisplayNameProp, reader.IsDBNull(reader.GetOrdinal("DisplayName")) ? string.Empty : reader.GetString(reader.GetOrdinal("DisplayName")));
        this.LoadProperty(HostNameProp, reader.IsDBNull(reader.GetOrdinal("HostName")) ? string.Empty : reader.GetString(reader.GetOrdinal("HostName")));
        this.LoadProperty(IpAddressProp, reader.IsDBNull(reader.GetOrdinal("IpAddress")) ? string.Empty : reader.GetString(reader.GetOrdinal("IpAddress")));
        // The stored integer maps to HostProtocolType by declaration order: 0 MRC, 1 RDP, 2 VNC, 3
        // KVM.
        this.LoadProperty(ProtocolProp, (HostProtocolType)reader.GetInt32(reader.GetOrdinal("Protocol")));
        this.LoadProperty(UnattendedIdProp, reader.IsDBNull(reader.GetOrdinal("UnattendedId")) ? (Guid?)null : reader.GetGuid(reader.GetOrdinal("UnattendedId")));
        this.MarkOld();
        logger.DebugFormat("InitializeFrom() HostId: [{0}] ParentId: [{1}] DisplayName: [{2}] HostName: [{3}] IpAddress: [{4}] Protocol: [{5}] UnattendedId: [{6}]", HostId, ParentId, DisplayName, HostName, IpAddress, Protocol, UnattendedId);
      }
    }

    /// <summary>
    /// Inserts a new row with a fresh HostId under the given parent, using the caller's
    /// transaction; the copy keeps the same UnattendedId as the original.
    /// </summary>
    internal static void DirectCopy(IDbTransaction transaction, HostEntry original, Guid parentId) {
      IHostEntryDAL hostEntryDAL = ServiceProvider.ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
      hostEntryDAL.Insert(transaction, Guid.NewGuid(), parentId, original.HostName, original.DisplayName, original.IpAddress, (int)original.Protocol, original.UnattendedId);
    }

    /// <summary>
    /// Child create class.
    /// </summary>
    /// <param name="criteria">The details of what needs created.</param>
    private void Child_Create(Criteria criteria) {
      // A new entry gets a fresh HostId here, so the id is known before Child_Insert writes it.
      LoadProperty(HostIdProp, Guid.NewGuid());
      LoadProperty(ParentIdProp, criteria.ParentId);
      LoadProperty(DisplayNameProp, criteria.Displayname);
      LoadProperty(HostNameProp, criteria.HostName);
      LoadProperty(IpAddressProp, criteria.IPAddress);
      LoadProperty(ProtocolProp, criteria.Protocol);
      LoadProperty(UnattendedIdProp, criteria.UnattendedId);
      // Called last so the base class runs its create processing after all fields are loaded.
      base.Child_Create();
    }

    /// <summary>
    /// If no row matches, InitializeFrom is never called and HostId stays Guid.Empty, which callers
    /// test for.
    /// </summary>
    private void DataPortal_Fetch(Guid hostId) {
      logger.DebugFormat("Fetching host entry for HostId '{0}' from the Central Server.", hostId);
      using (var txn = new CslaTransactionManager()) {
        IHostEntryDAL hostEntryDAL = ServiceProvider.ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
        hostEntryDAL.GetByIdentity(txn.Connection, hostId, InitializeFrom);
      }
    }

    private void Child_Insert(object parent) {
      logger.DebugFormat("Inserting child HostEntry with HostId [{0}] in the table {1}.", this.HostId, TableName);
      using (var txn = new CslaTransactionManager()) {
        IHostEntryDAL hostEntryDAL = ServiceProvider.ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
        hostEntryDAL.Insert(txn.Transaction, this.HostId, this.ParentId, this.HostName, this.DisplayName, this.IpAddress, (int)this.Protocol, this.UnattendedId);
        txn.Commit();
      }
      // Listeners are told only after the commit succeeds; an exception in the transaction skips
      // the event.
      if (OnCommitToDataSource != null) {
        OnCommitToDataSource(this, null);
      }
    }

    private void Child_Update(object parent) {
      logger.DebugFormat("Updating child HostEntry with HostId [{0}] in the table {1}.", this.HostId, TableName);
      using (var txn = new CslaTransactionManager()) {
        IHostEntryDAL hostEntryDAL = ServiceProvider.ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
        hostEntryDAL.Update(txn.Transaction, this.HostId, this.ParentId, this.HostName, this.DisplayName, this.IpAddress, (int)Protocol, this.UnattendedId);
        txn.Commit();
      }
      if (OnCommitToDataSource != null) {
        OnCommitToDataSource(this, null);
      }
    }

    private void Child_DeleteSelf(object parent) {
      logger.DebugFormat("Deleting child HostEntry with HostId [{0}] in the table {1}.", this.HostId, TableName);
      using (var txn = new CslaTransactionManager()) {
        IHostEntryDAL hostEntryDAL = ServiceProvider.ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
        hostEntryDAL.Delete(txn.Transaction, this.HostId);

        // Saves any child objects within the same transaction before it commits.
        this.FieldManager.UpdateChildren(this);
        txn.Commit();
      }

      if (OnCommitToDataSource != null) {
        OnCommitToDataSource(this, null);
      }
    }
    #endregion

    /// <summary>
    /// This event is to let the listening object know when HostEntry has gone through 
    /// a change in the data source.
    /// </summary>
    internal event EventHandler OnCommitToDataSource;

    #endregion
    #region Nested Classes


    [Serializable]
    private sealed class DeleteHostEntryCommand : SecuredCommandBase<DeleteHostEntryCommand> {
      /// <summary>
      /// Deletes the specified  <paramref name="hostId" /> (as <see cref="HostEntry.HostId" /> string) from 
      /// the database.
      /// </summary>
      /// <example>Usage: <code>HostEntry.DeleteHostEntry(hostId);</code></example>
      /// <param name="hostId">Host Entry Id of the host details to be deleted.</param>
      public static void DeleteHostEntry(Guid hostId) {
        DataPortal.Execute(new DeleteHostEntryCommand(hostId));
      }

      private readonly Guid hostId;

      private DeleteHostEntryCommand(Guid hostId) {
        this.hostId = hostId;
      }

      /// <summary>
      /// Deletes by id only; existence was checked by the caller before this runs.
      /// </summary>
      protected override void DataPortal_Execute() {
        logger.DebugFormat("Deleting  HostEntry with HostId [{0}] from the Central Server.", hostId);

        using (var txn = new CslaTransactionManager()) {
          IHostEntryDAL hostEntryDAL = ServiceProvider.ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
          hostEntryDAL.Delete(txn.Transaction, hostId);
          txn.Commit();
        }
      }
    }


    [Serializable]
    private sealed class CopyHostEntryCommand : SecuredCommandBase<CopyHostEntryCommand> {
      private HostEntry original;
      private Guid parentId;

      /// <summary>
      /// Copies the specified <paramref name="original"/> host entry in the database to the parent
      /// specified in <paramref name="parentId"/>.
      /// </summary>
      /// <example>Usage: <code>CopyHostEntryCommand.CopyHostEntry(original, parentId);</code></example>
      /// <param name="original">Host Entry object that will be copied.</param>
      /// <param name="parentId">Host Folder Id of the new copy's parent folder.</param>
      public static void CopyHostEntry(HostEntry original, Guid parentId) {
        logger.DebugFormat("CopyHostEntry(...) hostId [{0}], parentHostId [{1}] table {2}", original.HostId, parentId, TableName);
        DataPortal.Execute(new CopyHostEntryCommand(original,parentId));
      }

      private CopyHostEntryCommand(HostEntry original, Guid parentId) {
        this.original = original;
        this.parentId = parentId;
      }

      /// <summary>
      /// The original entry is serialized with the command, so the copy uses the values from when
      /// it was fetched.
      /// </summary>
      protected override void DataPortal_Execute() {
        logger.DebugFormat("Copying HostEntry with HostId [{0}] from the Central Server.", original.HostId);
        using (var txn = new CslaTransactionManager()) {
          DirectCopy(txn.Transaction, original, parentId);
          txn.Commit();
        }
      }
    }

    [Serializable]
    private sealed class MoveHostEntryCommand : SecuredCommandBase<MoveHostEntryCommand> {

      private HostEntry _original;
      private Guid _newParentId;

      /// <summary>
      /// Moves the specified <paramref name="original"/> host entry from its original parent 
      /// to the parent specified in <paramref name="newParentId"/>.
      /// </summary>
      /// <example>Usage: <code>MoveHostEntryCommand.MoveHostEntry(original, parentId);</code></example>
      /// <param name="original">Host Entry object that will be moved.</param>
      /// <param name="newParentId">Host Folder Id of the new parent folder.</param>
      public static void MoveHostEntry(HostEntry original, Guid newParentId) {
        logger.DebugFormat("MoveHostEntry(...) hostId [{0}], old-parentHostId [{1}]  new-parentHostId[{2}] table {3}", original.HostId, original.ParentId, newParentId, TableName);
        // Checks the target folder before moving, so moving to a missing folder raises a handled
        // error.
        HostList parent = HostList.GetFolder(newParentId);

        if (parent == null) {
          logger.ErrorFormat("Cannot move host entry because new parent [{0}] does not exist in database.", newParentId);
          throw new HandledException(Strings.Resources.DWLIBCODE_JK0_1);
        }
        DataPortal.Execute(new MoveHostEntryCommand(original, newParentId));
      }

      private MoveHostEntryCommand(HostEntry original, Guid newParentId) {
        _original = original;
        _newParentId = newParentId;
      }

      protected override void DataPortal_Execute() {
        logger.DebugFormat("Moving HostEntry with HostId [{0}] from the Central Server with new parentId [{1}].", _original.HostId, _newParentId);
        using (var txn = new CslaTransactionManager()) {
          IHostEntryDAL hostEntryDAL = ServiceProvider.ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
          // Rewrites the whole row with the fetched values and only the parent changed, so edits
          // made since the fetch are overwritten.
          hostEntryDAL.Update(txn.Transaction, 
              _original.HostId, 
              _newParentId, 
              _original.HostName, 
              _original.DisplayName, 
              _original.IpAddress, 
              (int)_original.Protocol, 
              _original.UnattendedId);
          txn.Commit();
        }
      }
    }

    /// <summary>
    /// Encapsulates info needed to create a host.
    /// </summary>
    [Serializable]
    private class Criteria {
      public Guid ParentId { get; private set; }
      public string HostName { get; private set; }
      public string Displayname { get; private set; }
      public string IPAddress { get; private set; }
      public HostProtocolType Protocol { get; private set; }
      public Guid? UnattendedId { get; private set; }
      public Criteria(Guid parentId, string hostName, string displayName, string ipAddress, HostProtocolType protocol, Guid? unattendedId = null) {
        ParentId = parentId;
        HostName = hostName;
        Displayname = displayName;
        IPAddress = ipAddress;
        Protocol = protocol;
        UnattendedId = unattendedId;
      }
    }
    #endregion Nested Classes

    #region Nested Enums
    /// <summary>
    /// Values are stored as integers, so the member order must not change.
    /// </summary>
    public enum HostProtocolType {
      MRC,
      RDP,
      VNC,
      KVM
    }
    #endregion

    #region Logger
    /// <summary>
    /// Static, so it is not part of serialized state; NonSerialized has no effect on a static
    /// field.
    /// </summary>
    [NonSerialized]
    private static readonly ISWLogger logger = new SWLogger();
    #endregion


  }
}
