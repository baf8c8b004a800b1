/*
 * Manages a tree of host folders kept by the central server, where each HostList is a CSLA
 * business object with a folder name, a type, an owner, a parent link, its host entries and its
 * subfolder list. Factory methods and private command classes go through the CSLA DataPortal. The
 * DataPortal_Fetch, Create, Insert, Update and Delete handlers call the host list and host entry
 * DALs inside a CslaTransactionManager, and CheckPermission tests the identity stored in
 * ApplicationContext.LocalContext. Move, copy, export, import and summary work is done by nested
 * command classes. Export and import exchange compressed XML of HostListDto trees. Imports run on
 * a background task and report progress through a static table of per-session counters guarded by
 * syncLock, which callers poll with ImportingProgress.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Csla;

using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.Strings;
using HostListDto = TelneLor.Server.Common.HostListDto;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    #region Business Object Definition

    /// <summary>
    /// Business object for one host folder. A root folder has an empty ParentId, and its User or
    /// Global type together with Owner decide in CheckPermission who may read or change it.
    /// </summary>
    [Serializable]
    [LicenseCheckAttribute("DRSC", false)]
    [LicenseCheckAttribute("DMRCC", false)]
    public sealed class HostList : BusinessBase<HostList>
    {
        #region Constants
        /// <summary>
        /// Upper bound used by IsValidForFolderNameField: a name of exactly 128 characters passes
        /// and one of 129 fails.
        /// </summary>
        [NonSerialized]
        public static readonly int MaxFolderNameLength = 128;
        #endregion

        #region Static Variables
        /// <summary>
        /// InitializeFrom looks up stored folder names as resource keys here, so a stored name that
        /// matches a resource entry is shown as that entry's text.
        /// </summary>
        [NonSerialized]
        private static readonly System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(TelneLor.Server.Strings.Resources).FullName, typeof(TelneLor.Server.Strings.Resources).Assembly);

        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Guards every read and write of runningImports, which the import task, ImportCommand and
        /// ImportStatusCommand reach from different threads.
        /// </summary>
        private static object syncLock = new object();

        /// <summary>
        /// Per-process progress table keyed by import session id. An entry exists from just before
        /// an import task starts until that task ends, and ImportStatusCommand reports -1 for any
        /// id not present.
        /// </summary>
        private static IDictionary<Guid, PercentageDetails> runningImports = new Dictionary<Guid, PercentageDetails>();
        #endregion

        #region Events
        /// <summary>
        /// Backing delegate for OnCommitToDataSource. It is raised only after an insert, update or
        /// self-delete of this folder gets past its transaction commit, and ImportCommand uses it
        /// to count persisted items.
        /// </summary>
        private EventHandler OnCommitToDataSourceEvent;

        /// <summary>
        /// Internal, so only code in this assembly can subscribe; ImportCommand hooks it on each
        /// folder it creates.
        /// </summary>
        internal event EventHandler OnCommitToDataSource
        {
            add { OnCommitToDataSourceEvent += value; }
            remove { OnCommitToDataSourceEvent -= value; }
        }
        #endregion

        #region Business Properties
        private static readonly PropertyInfo<string> FolderNameProp = RegisterProperty<string>(c => c.FolderName);
        /// <summary>
        /// Editable name, checked by the rule added in AddBusinessRules on every set. After a fetch
        /// it may hold resource text instead of the raw stored name.
        /// </summary>
        public string FolderName
        {
            get { return GetProperty(FolderNameProp); }
            set { SetProperty(FolderNameProp, value); }
        }

        /// <summary>
        /// Set only through LoadProperty, either to a new Guid in DataPortal_Create or to the
        /// stored ID on fetch. An empty value marks an object whose fetch found no row, and callers
        /// test for it to detect a missing folder.
        /// </summary>
        private static readonly PropertyInfo<Guid> HostListIdProp = RegisterProperty<Guid>(c => c.HostListId);
        public Guid HostListId
        {
            get { return GetProperty(HostListIdProp); }
        }

        /// <summary>
        /// True for a top-level folder, meaning one stored with a NULL ParentId (loaded as
        /// Guid.Empty) or created with an empty parent.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return (ParentId == Guid.Empty);
            }
        }

        /// <summary>
        /// Stored as its integer value in the ListType column and passed to the DALs as
        /// (int)ListType.
        /// </summary>
        public enum HostListType
        {
            User = 0,
            Global = 1
        }

        private static readonly PropertyInfo<HostListType> ListTypeProp = RegisterProperty<HostListType>(c => c.ListType);
        /// <summary>
        /// The private setter is used only by MoveFolderCommand, which copies the destination's
        /// type down the moved subtree.
        /// </summary>
        public HostListType ListType
        {
            get { return GetProperty(ListTypeProp); }
            private set { SetProperty(ListTypeProp, value); }
        }

        private static readonly PropertyInfo<Guid> OwnerProp = RegisterProperty<Guid>(c => c.Owner);
        /// <summary>
        /// User id of the owner. The Global root is fetched with
        /// CommonConstants.AdminUserIdCentralServer as owner, and MoveFolderCommand replaces the
        /// owner across a moved subtree.
        /// </summary>
        public Guid Owner
        {
            get { return GetProperty(OwnerProp); }
            private set { SetProperty(OwnerProp, value); }
        }

        private static readonly PropertyInfo<Guid> ParentIdProp = RegisterProperty<Guid>(c => c.ParentId);
        /// <summary>
        /// Changed after loading only by MoveFolderCommand. An empty value makes the folder a root,
        /// which DataPortal_Insert validates separately.
        /// </summary>
        public Guid ParentId
        {
            get { return GetProperty(ParentIdProp); }
            private set { SetProperty(ParentIdProp, value); }
        }

        private static readonly PropertyInfo<HostEntryList> HostsProp = RegisterProperty<HostEntryList>(c => c.Hosts);
        /// <summary>
        /// Host entries directly inside this folder. It stays null until DataPortal_Create or a
        /// fetch loads it.
        /// </summary>
        public HostEntryList Hosts
        {
            get { return GetProperty(HostsProp); }
        }

        private static readonly PropertyInfo<HostFolderList> SubfoldersProp = RegisterProperty<HostFolderList>(c => c.Subfolders);
        /// <summary>
        /// Child folder entries. Each HostFolderInfo may carry the child's FolderContents, which
        /// Child_Fetch fills and which DataPortal_Update, ConvertToDto and the move and copy
        /// commands read.
        /// </summary>
        public HostFolderList Subfolders
        {
            get { return GetProperty(SubfoldersProp); }
        }
        #endregion

        #region Business Methods

        #region Validation
        /// <summary>
        /// Serves both as a CSLA rule and as a direct check for callers that pass their own message
        /// list. A null or empty name adds one message and stops, so the length test never sees
        /// null. Otherwise a name longer than MaxFolderNameLength adds the other message, so at
        /// most one message is added per call.
        /// </summary>
        public static bool IsValidForFolderNameField(string value, IList<string> validationMessages)
        {
            bool isValid = true;

            if (string.IsNullOrEmpty(value))
            {
                validationMessages.Add(Resources.DWLIBCODE_AS0_11);
                isValid = false;
            }
            if (isValid && value.Length > MaxFolderNameLength)
            {
                validationMessages.Add(Resources.DWLIBCODE_AS0_12);
                isValid = false;
            }
            return isValid;
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Ties the check to FolderNameProp, so it runs whenever FolderName is set and when
            // DataPortal_Create calls CheckRules.
            BusinessRules.AddRule(new CustomPropertyValidationRule<string>(FolderNameProp, IsValidForFolderNameField));
        }
        #endregion

        #region Authorization

        /// <summary>
        /// Throws UnauthorizedAccessException when the identity in LocalContext may not perform the
        /// operation, and returns quietly otherwise. Pass true for reads; false covers insert,
        /// update and delete.
        /// </summary>
        private void CheckPermission(bool readOperation)
        {
            ServerIdentity currentUser;

            using (BypassPropertyChecks)
            {
                // An empty id means a fetch found no row or nothing is loaded yet. There is
                // nothing to guard, so callers get the empty object rather than an error.
                if (HostListId.Equals(Guid.Empty))
                {
                    return;
                }
                try
                {
                    // The cast throws InvalidCastException if the slot holds another type. Like
                    // the null case, that ends in the catch below.
                    currentUser = (ServerIdentity)ApplicationContext.LocalContext["CslaIdentity"];
                    if (currentUser == null)
                    {
                        throw new HandledException(Resources.DWLIBCODE_LK0_13);
                    }

                    // For WCF identities, Global lists are read-only, and User lists can be
                    // reached only by their owner, for reads and writes alike. For example, a WCF
                    // user fetching another user's personal folder fails at the owner comparison.
                    if (currentUser.IdentityType == typeof(WcfIdentity))
                    {
                        //for WCF related host lists...
                        if ((ListType == HostListType.Global) && (!readOperation))
                        {
                            throw new HandledException(Resources.DWLIBCODE_LK0_14);
                        }
                        if (ListType == HostListType.User)
                        {
                            if (!Owner.Equals(currentUser.UserId))
                            {
                                throw new HandledException(Resources.DWLIBCODE_LK0_15);
                            }
                        }
                    }
                    else
                    {
                        // In case the call is coming from the web service, the Global host lists can only be modified by an administrator
                        if ((ListType == HostListType.Global) && (!readOperation) && (!currentUser.IsAdministrator))
                        {
                            // Reached when a non-WCF identity that is not an administrator tries
                            // to write a Global list. User lists get no owner check on this path.
                            throw new HandledException(Resources.DWLIBCODE_LK0_16);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including the HandledException throws above, is logged and
                    // rethrown as UnauthorizedAccessException with the same message.
                    _log.Error(ex.Message, ex);
                    // The InnerException is lost when communicating to the 
                    // client, so have the exception message show in the catch() block.
                    throw new System.UnauthorizedAccessException(ex.Message, ex);
                }
            }
        }
        #endregion

        #region Object Population
        /// <summary>
        /// Private, so instances come only from DataPortal.Create or DataPortal.Fetch, which
        /// construct the object themselves.
        /// </summary>
        private HostList()
        {

        }

        /// <summary>
        /// Row callback handed to the DAL fetch methods. It reads the Name, ID, ListType, Owner and
        /// ParentId columns of the current row, then loads both child collections for that id and
        /// marks the object as existing, so a later Save updates instead of inserting.
        /// </summary>
        private void InitializeFrom(IDataReader reader)
        {
            using (BypassPropertyChecks)
            { 
                // ResourceManager.GetString returns null when no resource has that key, and in
                // that case the raw column value is used.
                string folderName = manager.GetString(reader.GetString(reader.GetOrdinal("Name"))) ?? reader.GetString(reader.GetOrdinal("Name"));
                LoadProperty(FolderNameProp, folderName);

                LoadProperty(HostListIdProp, reader.GetGuid(reader.GetOrdinal("ID")));
                LoadProperty(ListTypeProp, (HostListType)reader.GetInt32(reader.GetOrdinal("ListType")));
                LoadProperty(OwnerProp, reader.GetGuid(reader.GetOrdinal("Owner")));
                // A NULL ParentId becomes Guid.Empty, which IsRoot and DataPortal_Insert treat as
                // a root folder.
                LoadProperty(ParentIdProp, reader.IsDBNull(reader.GetOrdinal("ParentId")) ? Guid.Empty : reader.GetGuid(reader.GetOrdinal("ParentId")));

                // Both child collections are loaded by the HostListId set just above, so the ID
                // has to be loaded first.
                LoadProperty(SubfoldersProp, HostFolderList.GetHostFolderList(HostListId));
                LoadProperty(HostsProp, HostEntryList.GetHostEntryList(HostListId));

                // Tell CSLA the object is an existing object.
                MarkOld();

                _log.DebugFormat("InitializeFrom() HostListId: [{0}] FolderName: [{1}] ListType: [{2}] Owner: [{3}] ParentId: [{4}]", HostListId, FolderName, ListType, Owner, ParentId);
            }
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Fetches the Global root by type and by the central server admin owner id. Unlike
        /// GetPersonalRoot, it returns the fetched object even when its HostListId is empty.
        /// </summary>
        public static HostList GetGlobalRoot()
        {
            _log.Debug("GetGlobalList()");

            return DataPortal.Fetch<HostList>(new Criteria(HostListType.Global, CommonConstants.AdminUserIdCentralServer));
        }

        /// <summary>
        /// Returns null when the owner has no personal root, which shows up as the empty HostListId
        /// the fetch leaves behind.
        /// </summary>
        public static HostList GetPersonalRoot(Guid owner)
        {
            _log.Debug("GetPersonalRoot()");

            var hostList = DataPortal.Fetch<HostList>(new Criteria(HostListType.User, owner));
            if (hostList.HostListId.Equals(Guid.Empty))
            {
                _log.DebugFormat("GetPersonalRoot() Personal HostList with Owner '{0}' does not exist.", owner);
                return null;
            }
            return hostList;
        }

        /// <summary>
        /// Fetches any folder by id and returns null when no row exists. DataPortal_Fetch also runs
        /// a read permission check, so a forbidden folder raises UnauthorizedAccessException
        /// instead of returning null.
        /// </summary>
        public static HostList GetFolder(Guid hostListId)
        {
            _log.DebugFormat("GetList() HostListId '{0}'", hostListId);

            var hostList = DataPortal.Fetch<HostList>(new Criteria(hostListId));
            if (hostList.HostListId == Guid.Empty)
            {
                _log.DebugFormat("GetList() HostList with Id '{0}' does not exist.", hostListId);
                return null;
            }
            return hostList;
        }

        /// <summary>
        /// Creates and saves a root User folder (empty ParentId) with the default name from
        /// resources. Save runs DataPortal_Insert, which rejects the insert when the DAL's root
        /// validation for this type and owner fails.
        /// </summary>
        public static void NewPersonalHostList(Guid owner)
        {
            _log.DebugFormat("NewHostList() owner '{0}'", owner);

            var hl = DataPortal.Create<HostList>(new Criteria(HostListType.User, owner, Guid.Empty, Resources.DWLIBCODE_AS0_18));
            hl.Save();
        }

        /// <summary>
        /// Fetches this folder again by id and overwrites every property, child collections
        /// included. LoadProperty is used, so the refresh does not mark the object dirty, and any
        /// unsaved edits on this instance are discarded.
        /// </summary>
        public void Refresh()
        {
            _log.DebugFormat("Refresh() HostListId '{0}'", HostListId);

            var fullHostList = DataPortal.Fetch<HostList>(new Criteria(HostListId));
            using (BypassPropertyChecks)
            {
                LoadProperty(FolderNameProp, fullHostList.FolderName);
                LoadProperty(HostListIdProp, fullHostList.HostListId);
                LoadProperty(ListTypeProp, fullHostList.ListType);
                LoadProperty(OwnerProp, fullHostList.Owner);
                LoadProperty(ParentIdProp, fullHostList.ParentId);

                LoadProperty(SubfoldersProp, fullHostList.Subfolders);
                LoadProperty(HostsProp, fullHostList.Hosts);
            }
        }

        /// <summary>
        /// Delegates to MoveFolderCommand. Success returns true, and a failed move reaches the
        /// caller as an exception.
        /// </summary>
        public static bool MoveSubfolder(Guid id, Guid currentParent, Guid newParent)
        {
            return MoveFolderCommand.MoveFolder(id, currentParent, newParent);
        }

        /// <summary>
        /// Looks up only the root id without loading the folder. It returns false with Guid.Empty
        /// when the owner has no personal root.
        /// </summary>
        public static bool TryGetPersonalHostListId(Guid owner, out Guid personalHostListId)
        {
            return GetRootHostListIdCommand.TryGetPersonalRootHostListId(owner, out personalHostListId);
        }

        public static bool TryGetGlobalHostListId(out Guid globalHostListId)
        {
            return GetRootHostListIdCommand.TryGetGlobalHostListId(out globalHostListId);
        }

        /// <summary>
        /// Confirms that the folder exists and still sits under currentParent before copying. A
        /// stale parent from the caller therefore fails with a HandledException instead of copying
        /// the wrong folder.
        /// </summary>
        public static bool CopySubfolder(Guid id, Guid currentParent, Guid newParentId)
        {
            // Fetch host list by its Id
            var fetchedHostList = DataPortal.Fetch<HostList>(new Criteria(id));

            // Check if the host list was found (otherwise, an empty host list would have been returned)
            if (fetchedHostList.HostListId.Equals(Guid.Empty) || !fetchedHostList.ParentId.Equals(currentParent))
            {
                throw new HandledException(Resources.DWLIBCODE_LK0_4);
            }

            // Perform the copy
            return fetchedHostList.Copy(newParentId);
        }

        /// <summary>
        /// Copies this folder with its hosts and subfolders under newParentId, and the copies take
        /// the destination's type and owner.
        /// </summary>
        public bool Copy(Guid newParentId)
        {
            return CopyFolderCommand.CopyFolder(this, newParentId);
        }

        /// <summary>
        /// Fills FolderContents of each direct subfolder through GetFolder. A subfolder whose row
        /// no longer exists gets null.
        /// </summary>
        public void FetchImmediateChildren()
        {
            _log.DebugFormat("FetchImmediateChildren() HostListId '{0}'", HostListId);

            Child_Fetch(null);
        }
        #endregion

        #region Serialized Data Transfer Object Population

        /// <summary>
        /// Runs SummaryCalculationCommand through the data portal and returns the Summary it built.
        /// </summary>
        internal static Summary GetSummary()
        {
            SummaryCalculationCommand summaryCommand = DataPortal.Execute(new SummaryCalculationCommand());
            return summaryCommand.Summary;
        }
        #endregion

        #region Data Access

        /// <summary>
        /// RunLocal makes CSLA run this create on the calling side, without a round trip to the
        /// data portal server.
        /// </summary>
        [Csla.RunLocal]
        private void DataPortal_Create(Criteria criteria)
        {
            try
            {
                // Rules are suppressed while the fields load, so they are not checked against
                // half-filled state. The finally block restores checking even if a load throws.
                BusinessRules.SuppressRuleChecking = true;
                base.DataPortal_Create();

                using (BypassPropertyChecks)
                {
                    LoadProperty(FolderNameProp, criteria.FolderName);
                    // The id is generated at creation, so HostListId is already non-empty before
                    // the first save and DataPortal_Insert writes this value.
                    LoadProperty(HostListIdProp, Guid.NewGuid());
                    LoadProperty(ListTypeProp, criteria.HostType);
                    LoadProperty(OwnerProp, criteria.Owner);
                    LoadProperty(ParentIdProp, criteria.ParentId);
                    // The child collections start empty rather than null, so hosts and subfolders
                    // can be added before the first save, as ImportCommand does.
                    LoadProperty(SubfoldersProp, new HostFolderList());
                    LoadProperty(HostsProp, new HostEntryList());
                }
            }
            finally
            {
                BusinessRules.SuppressRuleChecking = false;
            }
            // Validates the finished object once. An empty or overlong criteria.FolderName leaves
            // the object invalid, and CSLA then refuses to save it.
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Retrieves contents of host lists from the Central Server.
        /// </summary>
        /// <param name="childData"></param>
        private void Child_Fetch(object childData)
        {
            // There is nothing to load when the subfolder list was never set.
            if (Subfolders == null)
            {
                return;
            }

            using (CslaTransactionManager transactionManager = new CslaTransactionManager())
            {
                foreach (HostFolderInfo folder in Subfolders)
                {
                    // Replaces any contents loaded earlier. A missing child folder yields null
                    // because GetFolder returns null.
                    folder.FolderContents = GetFolder(folder.HostListId);
                }
            }
        }

        /// <summary>
        /// Checks write permission, writes this folder's own row only when its own fields changed,
        /// then saves dirty children in the same transaction scope. OnCommitToDataSource is raised
        /// after the commit.
        /// </summary>
        protected override void DataPortal_Update()
        {
            CheckPermission(false);

            // Captured before saving, while loaded subfolder contents still report IsDirty,
            // because the callback needs to know afterwards whether any of them changed.
            bool subfolderChanged = Subfolders.Any(f => f.IsContentLoaded && f.FolderContents.IsDirty);
            Action callBackAction = () =>
            {
                // Update backing list with new object information to prevent exception that is thrown when any
                // modification to the backing list is attempted before any object added to the list is saved.
                if (subfolderChanged)
                {
                    using (BypassPropertyChecks)
                    {
                        // Replaces the subfolder list with a fresh one read from the database for
                        // this id.
                        LoadProperty(SubfoldersProp, HostFolderList.GetHostFolderList(HostListId));
                    }
                }
            };

            using (CslaTransactionManager transactionManager = new CslaTransactionManager(callBackAction))
            {
                // IsSelfDirty ignores child changes, so a folder whose only changes are in its
                // hosts or subfolders skips the row update.
                if (IsSelfDirty)
                {
                    var hostListsDal = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();

                    hostListsDal.HostList_Update(transactionManager.Transaction, HostListId, ParentId, FolderName, (int)ListType, Owner);
                }

                // Saves the dirty host and subfolder children inside this transaction manager's
                // scope, before Commit is called.
                FieldManager.UpdateChildren(this);

                transactionManager.Commit();
            }

            // Reached only when nothing above threw, which means after Commit.
            if (OnCommitToDataSourceEvent != null)
            {
                OnCommitToDataSourceEvent(this, null);
            }
        }

        /// <summary>
        /// Inserts this folder's row and then its children in one transaction scope, and raises
        /// OnCommitToDataSource after the commit.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            CheckPermission(false);

            using (CslaTransactionManager transactionManager = new CslaTransactionManager())
            {
                var hostListsDal = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();

                // The root validation runs only for top-level folders. Subfolder inserts, such as
                // those made by copies and imports, skip it.
                if (ParentId == Guid.Empty &&
                    !hostListsDal.HostList_InsertValidation(transactionManager.Connection, (int)ListType, Owner))
                {
                    throw new HandledException(Resources.DWLIBCODE_LK0_3);
                }

                hostListsDal.HostList_Insert(transactionManager.Transaction, HostListId, ParentId, FolderName, (int)ListType, Owner);

                FieldManager.UpdateChildren(this);

                transactionManager.Commit();
            }

            if (OnCommitToDataSourceEvent != null)
            {
                OnCommitToDataSourceEvent(this, null);
            }
        }

        /// <summary>
        /// Only this entry point checks permission and raises the event. Nested deletes of child
        /// folders go through DataPortal_Delete, which does neither.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            CheckPermission(false);

            DataPortal_Delete(HostListId);

            if (OnCommitToDataSourceEvent != null)
            {
                OnCommitToDataSourceEvent(this, null);
            }
        }

        /// <summary>
        /// Deletes depth-first. It removes the host entries under id, then each child folder
        /// through DataPortal.Delete, which CSLA routes back here with the child's Guid, and only
        /// then this folder's own row. For example, deleting A with child B removes A's hosts, then
        /// B's hosts and B's row, then A's row.
        /// </summary>
        private void DataPortal_Delete(Guid id)
        {
            using (CslaTransactionManager transactionManager = new CslaTransactionManager())
            {
                var hostEntryDAL = ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
                hostEntryDAL.DeleteByParent(transactionManager.Transaction, id);

                var hostListsDAL = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();
                foreach (var childId in hostListsDAL.HostList_GetChildrenIds(transactionManager.Connection, id))
                {
                    DataPortal.Delete<HostList>(childId);
                }

                hostListsDAL.HostList_Delete(transactionManager.Transaction, id);

                transactionManager.Commit();
            }
        }

        /// <summary>
        /// An empty HostListId in the criteria selects the root fetch by type and owner, and any
        /// other id selects that folder. InitializeFrom fills this object from the returned row.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (CslaTransactionManager transactionManager = new CslaTransactionManager())
            {
                var hostListsDAL = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();

                if (criteria.HostListId == Guid.Empty)
                {
                    _log.Debug("Fetching root host list information from the Central Server.");

                    hostListsDAL.HostListRoot_Fetch(transactionManager.Connection, (int)criteria.HostType, criteria.Owner, InitializeFrom);
                }
                else
                {
                    _log.DebugFormat("Fetching host list information for HostListId '{0}' from the Central Server.", criteria.HostListId);

                    hostListsDAL.HostList_Fetch(transactionManager.Connection, criteria.HostListId, InitializeFrom);
                }

                // Runs after loading because the check needs the loaded ListType and Owner. When
                // no row was found, the id is still empty and the check passes.
                CheckPermission(true);
            }
        }
        #endregion

        #region Data Transfer

        /// <summary>
        /// Builds a DTO tree from loaded objects, and null input gives an empty DTO. The DTO's
        /// ParentId holds this folder's own id, the same convention ExportCommand uses for its
        /// root. Subfolders whose contents are not loaded get a null HostList.
        /// </summary>
        public static HostListDto.HostListDto ConvertToDto(HostList sourceHostList)
        {
            var dto = new HostListDto.HostListDto();
            if (sourceHostList != null)
            {
                dto.ParentId = sourceHostList.HostListId;
                dto.Hosts = sourceHostList.Hosts == null ? null : sourceHostList.Hosts.Select(ConvertToDto).ToList();
                dto.Subfolders = sourceHostList.Subfolders == null ? null : sourceHostList.Subfolders.Select(ConvertToDto).ToList();
            }

            return dto;
        }

        /// <summary>
        /// A host with an UnattendedId is marked UnattendedHost. Protocol goes through the map
        /// below, so a value outside its four keys throws KeyNotFoundException.
        /// </summary>
        public static HostListDto.HostDto ConvertToDto(HostEntry host)
        {
            return new HostDto
            {
                DisplayName = host.DisplayName,
                HostId = host.HostId,
                HostName = host.HostName,
                IpAddress = host.IpAddress,
                ParentId = host.ParentId,
                UnattendedId = host.UnattendedId,
                HostType = host.UnattendedId.HasValue ? HostType.UnattendedHost : HostType.Host,
                Protocol = ProtocolTypeFromBoToDtoMap[host.Protocol],
            };
        }

        /// <summary>
        /// One-to-one map from business protocol values to DTO values; ImportCommand holds the
        /// reverse map.
        /// </summary>
        private static readonly Dictionary<HostEntry.HostProtocolType, HostListDto.HostProtocolType> ProtocolTypeFromBoToDtoMap =
            new Dictionary<HostEntry.HostProtocolType, HostListDto.HostProtocolType>
            {
                {HostEntry.HostProtocolType.MRC, HostListDto.HostProtocolType.MRC},
                {HostEntry.HostProtocolType.RDP, HostListDto.HostProtocolType.RDP},
                {HostEntry.HostProtocolType.VNC, HostListDto.HostProtocolType.VNC},
                {HostEntry.HostProtocolType.KVM, HostListDto.HostProtocolType.KVM}
            };

        /// <summary>
        /// Recurses into ConvertToDto(HostList) only when IsContentLoaded is true. The counts are
        /// copied as the subfolder reports them.
        /// </summary>
        public static SubfolderDto ConvertToDto(HostFolderInfo subfolder)
        {
            return new SubfolderDto
            {
                FolderName = subfolder.FolderName,
                HostListId = subfolder.HostListId,
                HostCount = subfolder.HostCount,
                SubfolderCount = subfolder.SubfolderCount,
                HostList = subfolder.IsContentLoaded ? ConvertToDto(subfolder.FolderContents) : null
            };
        }
        #endregion

        #region Import Process

        /// <summary>
        /// Returns 0 to 100 while the session's import task runs. Once the task ends it removes its
        /// entry, so a finished or never-started session returns -1.
        /// </summary>
        public static int ImportingProgress(Guid importingSession)
        {
            _log.Debug("ImportingState()");

            return ImportStatusCommand.ImportState(importingSession);
        }

        /// <summary>
        /// The Guid constructor needs exactly 16 bytes and throws ArgumentException otherwise.
        /// </summary>
        public static int ImportingProgress(byte[] importingSession)
        {
            return ImportingProgress(new Guid(importingSession));
        }

        /// <summary>
        /// Compresses the XML and passes it to the compressed overload, which starts the import and
        /// returns the session id right away.
        /// </summary>
        public static Guid ImportHostList(string xmlData, Guid parentId)
        {
            _log.Debug("ImportHostList()");

            byte[] compressedXmlData = ZipHelper.Encode(xmlData);

            return ImportHostListWithCompression(compressedXmlData, parentId);
        }

        /// <summary>
        /// Converts a file of the given format to host list XML, then takes the plain XML path.
        /// </summary>
        public static Guid ImportHostList(byte[] inputBytes, FileFormatEnum fileType, Guid parentId)
        {
            _log.Debug("ImportHostList()");

            var fileParser = new ImportHostListsFileParser();
            var xmlData = fileParser.Parse(inputBytes, fileType);

            return ImportHostList(xmlData, parentId);
        }

        /// <summary>
        /// Decompresses and parses by file type, then re-enters the XML path, which compresses the
        /// XML again before ImportCommand decompresses it.
        /// </summary>
        public static Guid ImportHostListWithCompression(byte[] inputBytes, FileFormatEnum fileType, Guid parentId)
        {
            _log.Debug("ImportHostList()");

            byte[] xmlBytes = ZipHelper.DecodeToByteArray(inputBytes);

            return ImportHostList(xmlBytes, fileType, parentId);
        }

        /// <summary>
        /// Every import overload ends here. The returned Guid is the session id to pass to
        /// ImportingProgress.
        /// </summary>
        public static Guid ImportHostListWithCompression(byte[] inputBytes, Guid parentId)
        {
            _log.Debug("ImportHostList()");

            return ImportCommand.Import(inputBytes, parentId);
        }
        #endregion

        #region Export Process
        /// <summary>
        /// Runs the same export as ExportHostListCompressed and decompresses the result back to an
        /// XML string.
        /// </summary>
        public static string ExportHostList(Guid hostListId)
        {
            byte[] xml = ExportHostListCompressed(hostListId);
            var xmlString = ZipHelper.Decode(xml);
            return xmlString;
        }

        /// <summary>
        /// Returns compressed XML of the folder and everything beneath it, or propagates the
        /// exception ExportCommand throws.
        /// </summary>
        public static byte[] ExportHostListCompressed(Guid hostListId)
        {
            _log.DebugFormat("ExportHostList() with Id [{0}]", hostListId);

            var xml = ExportCommand.Export(hostListId);

            return xml;
        }
        #endregion

        #endregion

        #region Criteria

        /// <summary>
        /// Carries the parameters for a fetch or a create. An empty HostListId selects a root fetch
        /// by HostType and Owner in DataPortal_Fetch, and the four-argument form also supplies
        /// ParentId and FolderName for DataPortal_Create.
        /// </summary>
        [Serializable]
        public class Criteria
        {
            public Guid Owner
            {
                get;
                private set;
            }

            public Guid HostListId
            {
                get;
                private set;
            }

            public Guid ParentId
            {
                get;
                private set;
            }

            public HostListType HostType
            {
                get;
                private set;
            }

            public string FolderName
            {
                get;
                private set;
            }

            public Criteria(HostListType type, Guid owner, Guid parentId, string folderName) : this(type, owner)
            {
                ParentId = parentId;
                FolderName = folderName;
            }

            public Criteria(HostListType type, Guid owner)
            {
                HostType = type;
                Owner = owner;
                HostListId = Guid.Empty;
            }

            /// <summary>
            /// Fetch-by-id form. HostType keeps its default of User and Owner stays empty, and the
            /// id fetch reads neither.
            /// </summary>
            public Criteria(Guid hostListId)
            {
                HostListId = hostListId;
            }
        }


        #endregion

        #region Command Definitions

        /// <summary>
        /// Moves a folder to a new parent of the same list type (and, for User lists, the same
        /// owner), refusing any move into the folder's own subtree.
        /// </summary>
        [Serializable]
        [LicenseCheckAttribute("DRSC", false)]
        [LicenseCheckAttribute("DMRCC", false)]
        private sealed class MoveFolderCommand : SecuredCommandBase<MoveFolderCommand>
        {
            private bool _result = false;

            public static bool MoveFolder(Guid id, Guid currentParent, Guid newParent)
            {
                // A root cannot be moved, so an empty current parent is rejected before any data
                // portal call.
                if (currentParent.Equals(Guid.Empty))
                {
                    throw new HandledException(Resources.DWLIBCODE_LK0_5);
                }

                var cmd = DataPortal.Execute(new MoveFolderCommand(id, currentParent, newParent));

                return cmd._result;
            }

            private Guid _id = Guid.Empty;
            private Guid _newParent = Guid.Empty;
            private Guid _currentParent = Guid.Empty;

            private MoveFolderCommand(Guid id, Guid currentParent, Guid newParent)
            {
                _id = id;
                _newParent = newParent;
                _currentParent = currentParent;
            }

            protected override void DataPortal_Execute()
            {

                _log.DebugFormat("Executing MoveFolder command for Id [{0}] ParentId [{1}] NewParentId [{2}]", _id, _currentParent, _newParent);

                try
                {
                    using (CslaTransactionManager ctm = new CslaTransactionManager())
                    {
                        // Fetch host list by its Id
                        HostList original = DataPortal.Fetch<HostList>(new Criteria(_id));

                        // Check if the host list was found (otherwise, an empty host list would have been returned)
                        if (original.HostListId.Equals(Guid.Empty) || !original.ParentId.Equals(_currentParent))
                        {
                            // Reached both when the folder is missing and when its stored parent
                            // differs from the caller's currentParent.
                            throw new HandledException(Resources.DWLIBCODE_LK0_4);
                        }

                        // Fetch destination parent folder
                        HostList newParent = DataPortal.Fetch<HostList>(new Criteria(_newParent));

                        // Check if the destination parent was found (otherwise, an empty host list would have been returned)
                        if (newParent.HostListId.Equals(Guid.Empty))
                        {
                            throw new HandledException(Resources.DWLIBCODE_LK0_7);
                        }

                        // Cannot move a personal host list into a global host list
                        if (original.ListType == HostListType.User && newParent.ListType == HostListType.Global)
                        {
                            throw new HandledException(Resources.DWLIBCODE_LK0_6);
                        }

                        // Cannot move a global host list into a personal host list
                        if (original.ListType == HostListType.Global && newParent.ListType == HostListType.User)
                        {
                            throw new HandledException(Resources.DWLIBCODE_LK0_9);
                        }

                        // Cannot move a personal host list across different owners
                        if (original.ListType == HostListType.User)
                        {
                            if (!original.Owner.Equals(newParent.Owner))
                            {
                                throw new HandledException(Resources.DWLIBCODE_LK0_8);
                            }
                        }

                        // All the descendants will have a new property value
                        var descendants = new List<HostList>();
                        // Walks the moved subtree breadth-first. The list grows while the index
                        // loop runs, so each appended folder is visited in turn. For example, A
                        // with children B and C, where B has child D, gives [A, B, C, D], and each
                        // of them gets the destination's Owner and ListType.
                        descendants.Add(original);
                        for (int i = 0; i < descendants.Count; i++)
                        {
                            var descendant = descendants[i];
                            descendant.Owner = newParent.Owner;
                            descendant.ListType = newParent.ListType;
                            // add to descendant list
                            descendants.AddRange(descendant.Subfolders.Select(f => f.FolderContents));
                        }

                        // A folder cannot be moved into itself or into one of its own subfolders
                        if (descendants.Any(d => d.HostListId.Equals(newParent.HostListId)))
                        {
                            throw new HandledException("A folder cannot be moved into itself or into one of its subfolders.");
                        }

                        // Only the moved folder gets a new parent; its descendants keep theirs.
                        original.ParentId = newParent.HostListId;

                        // Save runs DataPortal_Update on this folder, which checks write
                        // permission and saves the dirty children changed by the walk above.
                        original.Save();

                        ctm.Commit();
                    }

                    _result = true;
                }
                catch (Exception ex)
                {
                    // The failure is logged to the log and the event log, then rethrown wrapped
                    // with the operation text. The caller therefore gets an exception rather than
                    // a false result.
                    _result = false;
                    string operation = string.Format("MoveFolder for Id [{0}] ParentId [{1}] NewParentId [{2}] failed.", _id, _currentParent, _newParent);
                    var logString = new StringBuilder(string.Format("{0} Exception: {1}", operation, ex.Message));
                    if (ex.InnerException != null)
                    {
                        logString.AppendFormat(" Inner Exception: {0}", ex.InnerException);
                    }
                    _log.Error(logString);
                    EventLogger.Instance.LogWarning(logString.ToString(), EventLogger.EventId.OperationFailed);
                    ex = Database.TransformException(ex);  // Hide sensitive data
                    throw new Exception(operation, ex);
                }
            }
        }

        /// <summary>
        /// Copies a folder tree under a new parent. A User list may not go into a Global list or to
        /// another owner, and no such limit is checked for Global sources.
        /// </summary>
        [Serializable]
        [LicenseCheckAttribute("DRSC", false)]
        [LicenseCheckAttribute("DMRCC", false)]
        private sealed class CopyFolderCommand : SecuredCommandBase<CopyFolderCommand>
        {
            private HostList _original;
            private bool _result = false;

            public static bool CopyFolder(HostList original, Guid newParent)
            {
                var cmd = DataPortal.Execute(new CopyFolderCommand(original, newParent));

                return cmd._result;
            }

            private Guid _newParent = Guid.Empty;

            private CopyFolderCommand(HostList original, Guid newParent)
            {
                _original = original;
                _newParent = newParent;
            }

            protected override void DataPortal_Execute()
            {

                _log.DebugFormat("Executing CopyFolder command for Id [{0}] NewParentId [{1}]", _original.HostListId, _newParent);

                try
                {
                    using (CslaTransactionManager ctm = new CslaTransactionManager())
                    {
                        // Fetch destination parent folder
                        HostList newParent = DataPortal.Fetch<HostList>(new Criteria(_newParent));

                        // Check if the destination parent was found (otherwise, an empty host list would have been returned)
                        if (newParent.HostListId.Equals(Guid.Empty))
                        {
                            throw new HandledException(Resources.DWLIBCODE_LK0_7);
                        }

                        // Cannot move a personal host list into a global host list
                        if (_original.ListType == HostListType.User && newParent.ListType == HostListType.Global)
                        {
                            throw new HandledException(Resources.DWLIBCODE_LK0_11);
                        }

                        // Cannot move a personal host list across different owners
                        if (_original.ListType == HostListType.User)
                        {
                            if (!_original.Owner.Equals(newParent.Owner))
                            {
                                throw new HandledException(Resources.DWLIBCODE_LK0_12);
                            }
                        }

                        // Runs inside this transaction manager, and the host copies receive
                        // ctm.Transaction.
                        DirectCopy(ctm.Transaction, _original, newParent);

                        ctm.Commit();
                    }

                    _result = true;
                }
                catch (Exception ex)
                {
                    _result = false;
                    string operation = string.Format("CopyFolder for Id [{0}] NewParentId [{1}] failed.", _original.HostListId, _newParent);
                    var logString = new StringBuilder(string.Format("{0} Exception: {1}", operation, ex.Message));
                    if (ex.InnerException != null)
                    {
                        logString.AppendFormat(" Inner Exception: {0}", ex.InnerException);
                    }
                    _log.Error(logString);
                    EventLogger.Instance.LogWarning(logString.ToString(), EventLogger.EventId.OperationFailed);
                    ex = Database.TransformException(ex);  // Hide sensitive data
                    throw new Exception(operation, ex);
                }
            }

            /// <summary>
            /// Creates the copy with the destination's type, owner and id as parent, then saves it
            /// through DataPortal_Insert. It copies each host into the new folder and recurses into
            /// each subfolder's FolderContents with the new copy as parent.
            /// </summary>
            private void DirectCopy(IDbTransaction transaction, HostList original, HostList newParent)
            {
                var copy = DataPortal.Create<HostList>(new Criteria(newParent.ListType, newParent.Owner, newParent.HostListId, original.FolderName));
                copy.Save();

                foreach (var host in original.Hosts)
                {
                    HostEntry.DirectCopy(transaction, host, copy.HostListId);
                }

                foreach (var folder in original.Subfolders)
                {
                    DirectCopy(transaction, folder.FolderContents, copy);
                }
            }
        }

        /// <summary>
        /// Serializable result of SummaryCalculationCommand, holding only the host count for the
        /// Global list owner.
        /// </summary>
        [Serializable]
        internal class Summary
        {
            private GlobalHostListSummary globalHostList;

            internal Summary()
            {
                globalHostList = new GlobalHostListSummary();
            }

            #region Properties
            public GlobalHostListSummary GlobalHostList
            {
                get
                {
                    return this.globalHostList;
                }
            }
            #endregion

            public class GlobalHostListSummary
            {
                private int hostsCount;

                #region Properties
                public int HostsCount
                {
                    get
                    {
                        return this.hostsCount;
                    }
                    internal set
                    {
                        this.hostsCount = value;
                    }
                }
                #endregion
            }
        }

        [Serializable]
        [LicenseCheckAttribute("DRSC", false)]
        [LicenseCheckAttribute("DMRCC", false)]
        private sealed class SummaryCalculationCommand : SecuredCommandBase<SummaryCalculationCommand>
        {
            private Summary summary;
            #region Properties
            public Summary Summary
            {
                get
                {
                    return this.summary;
                }
            }
            #endregion

            #region Constructor
            public SummaryCalculationCommand() { /* Required by CSLA */ }
            #endregion

            /// <summary>
            /// Counts the hosts owned by the central server admin id, the same owner GetGlobalRoot
            /// uses for the Global root.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                _log.Debug("Executing 'HostList.SummaryCalculationCommand' command");

                try
                {
                    Summary summary = new Summary();
                    var hostListsDAL = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();

                    summary.GlobalHostList.HostsCount = hostListsDAL.GetHostsCount(CommonConstants.AdminUserIdCentralServer);

                    this.summary = summary;
                }
                catch (Exception ex)
                {
                    string operation = string.Format("'HostList.SummaryCalculationCommand' command failed to execute.");
                    string logString = operation + " Exception: " + ex.Message;
                    if (ex.InnerException != null)
                    {
                        logString += " Inner Exception: " + ex.InnerException;
                    }
                    _log.Error(logString);
                    EventLogger.Instance.LogWarning(logString, EventLogger.EventId.OperationFailed);
                    ex = Database.TransformException(ex);  // Hide sensitive data
                    throw new Exception(operation, ex);
                }

                _log.Debug("'HostList.SummaryCalculationCommand' command completed successfully.");
            }
        }

        /// <summary>
        /// Looks up a root folder id by type and owner without loading the folder, and Success
        /// reports whether one was found.
        /// </summary>
        [Serializable]
        private sealed class GetRootHostListIdCommand : SecuredCommandBase<GetRootHostListIdCommand>
        {
            private bool _success = false;
            private Guid _hostListId;
            private Guid _owner;
            private HostListType _hostListType;

            public static bool TryGetPersonalRootHostListId(Guid owner, out Guid rootHostListId)
            {
                var cmd = ExecuteCommand(owner, HostListType.User, out rootHostListId);

                return cmd.Success;
            }

            public static bool TryGetGlobalHostListId(out Guid rootHostListId)
            {
                var cmd = ExecuteCommand(CommonConstants.AdminUserIdCentralServer, HostListType.Global, out rootHostListId);

                return cmd.Success;
            }

            /// <summary>
            /// The out parameter is set to Guid.Empty first, so a failed lookup leaves the caller
            /// with an empty id.
            /// </summary>
            private static GetRootHostListIdCommand ExecuteCommand(Guid owner, HostListType type, out Guid rootHostListId)
            {
                rootHostListId = Guid.Empty;
                var cmd = DataPortal.Execute(new GetRootHostListIdCommand(owner, type));
                if (cmd.Success)
                {
                    rootHostListId = cmd.HostListId;
                }

                return cmd;
            }

            private GetRootHostListIdCommand(Guid owner, HostListType hostListType)
            {
                _owner = owner;
                _hostListType = hostListType;
            }

            protected override void DataPortal_Execute()
            {
                var hostListsDAL = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();

                using (CslaTransactionManager ctm = new CslaTransactionManager())
                {
                    _hostListId = hostListsDAL.HostListRootId_Fetch(ctm.Connection, (int)_hostListType, _owner);

                    // An empty id from the DAL counts as not found.
                    _success = !_hostListId.Equals(Guid.Empty);
                }
            }

            public Guid HostListId
            {
                get { return _hostListId; }
            }

            public bool Success
            {
                get { return _success; }
            }
        }

        /// <summary>
        /// Progress counters for one import session. MaxCount is the number of folders and hosts
        /// queued, and Counter is the number reported as persisted.
        /// </summary>
        private class PercentageDetails
        {
            public long MaxCount { get; set; }
            public long Counter { get; set; }

            public int Percentage
            {
                // Zero when nothing is queued; otherwise the value is truncated and capped at 100.
                // For example, Counter 3 of MaxCount 9 gives 33.
                get { return (MaxCount != 0) ? (int)Math.Min(100, ((double)Counter / MaxCount * 100)) : 0; }
            }

            public PercentageDetails()
            {
                MaxCount = 0;
                Counter = 0;
            }
        }

        /// <summary>
        /// Builds the export from two full-table reads grouped by parent id, then assembles the
        /// requested subtree in memory.
        /// </summary>
        [Serializable]
        [LicenseCheckAttribute("DMRCC", false)]
        [LicenseCheckAttribute("DRSC", false)]
        private sealed class ExportCommand : SecuredCommandBase<ExportCommand>
        {
            private byte[] _result = null;

            public static byte[] Export(Guid hostListId)
            {
                var cmd = DataPortal.Execute(new ExportCommand(hostListId));

                return cmd._result;
            }

            private Guid _hostListId = Guid.Empty;

            private ExportCommand(Guid hostListId)
            {
                _hostListId = hostListId;
            }

            protected override void DataPortal_Execute()
            {
                _log.Debug("Executing Export command");

                try
                {
                    // Fetching first applies the read permission check and confirms that the
                    // folder exists.
                    HostList original = DataPortal.Fetch<HostList>(new Criteria(_hostListId));

                    // Check if the host list was found (otherwise, an empty host list would have been returned)
                    if (original.HostListId.Equals(Guid.Empty))
                    {
                        throw new HandledException(Resources.DWLIBCODE_LK0_10);
                    }

                    using (var ctm = new CslaTransactionManager())
                    {
                        var hostListsDAL = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();
                        var hostEntryDAL = ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
                        var folders = new Dictionary<Guid, List<SubfolderDto>>();
                        var hosts = new Dictionary<Guid, List<HostDto>>();
                        // Every host entry row is read and grouped by its ParentId.
                        hostEntryDAL.GetAll(ctm.Connection, reader =>
                            {
                                HostEntry host = new HostEntry(reader);

                                if (!hosts.ContainsKey(host.ParentId))
                                {
                                    hosts.Add(host.ParentId, new List<HostDto>());
                                }

                                hosts[host.ParentId].Add(ConvertToDto(host));
                            }
                        );
                        // Every folder row is read and grouped by parent, and NULL parents fall
                        // under Guid.Empty. Names are taken raw here, not through the resource
                        // lookup that InitializeFrom uses.
                        hostListsDAL.HostListAll_Fetch(ctm.Connection, reader =>
                            {
                                var parentId = reader.IsDBNull(reader.GetOrdinal("ParentId")) ? Guid.Empty : reader.GetGuid(reader.GetOrdinal("ParentId"));

                                if (!folders.ContainsKey(parentId))
                                {
                                    folders.Add(parentId, new List<SubfolderDto>());
                                }

                                folders[parentId].Add(new SubfolderDto
                                {
                                    FolderName = reader.GetString(reader.GetOrdinal("Name")),
                                    HostListId = reader.GetGuid(reader.GetOrdinal("ID"))
                                });
                            }
                        );

                        // The export root's ParentId is the exported folder's own id, which is the
                        // key FetchHostList uses to find children.
                        var rootDto = new HostListDto.HostListDto { ParentId = original.HostListId };

                        FetchHostList(rootDto, hosts, folders);
                        // The tree is serialized to XML and then compressed; ExportHostList
                        // reverses the compression.
                        var xmlString = XmlHelper<HostListDto.HostListDto>.Serialize(rootDto);

                        _result = ZipHelper.Encode(xmlString);
                    }
                }
                catch (Exception ex)
                {
                    _result = null;

                    string operation = "Export host lists failed.";
                    var logString = new StringBuilder(string.Format("{0} Exception: {1}", operation, ex.Message));
                    if (ex.InnerException != null)
                    {
                        logString.AppendFormat(" Inner Exception: {0}", ex.InnerException);
                    }
                    _log.Error(logString);
                    EventLogger.Instance.LogWarning(logString.ToString(), EventLogger.EventId.OperationFailed);
                    throw new Exception(operation, ex);
                }
            }

            /// <summary>
            /// Assembles the tree recursively. Hosts are sorted by HostName and subfolders by
            /// FolderName, an absent key gives an empty list, and each subfolder's counts come from
            /// its own built children. For example, a subfolder with 2 hosts and 1 child gets
            /// HostCount 2 and SubfolderCount 1.
            /// </summary>
            private void FetchHostList(HostListDto.HostListDto hostListDto,
                Dictionary<Guid, List<HostDto>> hosts,
                Dictionary<Guid, List<SubfolderDto>> folders)
            {
                hostListDto.Hosts = hosts.ContainsKey(hostListDto.ParentId) ?
                    hosts[hostListDto.ParentId].OrderBy(o => o.HostName).ToList() :
                    new List<HostDto>();
                hostListDto.Subfolders = folders.ContainsKey(hostListDto.ParentId) ?
                    folders[hostListDto.ParentId].OrderBy(o => o.FolderName).ToList() :
                    new List<SubfolderDto>();
                foreach (var subFolder in hostListDto.Subfolders)
                {
                    subFolder.HostList = new HostListDto.HostListDto { ParentId = subFolder.HostListId };
                    FetchHostList(subFolder.HostList, hosts, folders);

                    subFolder.HostCount = subFolder.HostList.Hosts != null ? subFolder.HostList.Hosts.Count : 0;
                    subFolder.SubfolderCount = subFolder.HostList.Subfolders != null ? subFolder.HostList.Subfolders.Count : 0;
                }
            }
        }

        /// <summary>
        /// Starts an import under an existing folder on a background task and returns its session
        /// id without waiting for the task.
        /// </summary>
        [Serializable]
        [LicenseCheckAttribute("DRSC", false)]
        [LicenseCheckAttribute("DMRCC", false)]
        private sealed class ImportCommand : SecuredCommandBase<ImportCommand>
        {
            private byte[] _compressedXmlData = null;
            /// <summary>
            /// A fresh session id for each command instance, used as the key in runningImports.
            /// </summary>
            private Guid importingSession = Guid.NewGuid();
            public static Guid Import(byte[] compressedXmlData, Guid parentId)
            {
                var cmd = DataPortal.Execute(new ImportCommand(compressedXmlData, parentId));

                return cmd._result;
            }

            private Guid _parentId = Guid.Empty;
            private Guid _result = Guid.Empty;

            private ImportCommand(byte[] compressedXmlData, Guid parentId)
            {
                _compressedXmlData = compressedXmlData;
                _parentId = parentId;
            }

            protected override void DataPortal_Execute()
            {
                _log.Debug("Executing Import command");

                try
                {
                    // The input is compressed XML, the same format ExportCommand produces.
                    var xmlString = ZipHelper.Decode(_compressedXmlData);
                    HostListDto.HostListDto hostList = XmlHelper<HostListDto.HostListDto>.Deserialize(xmlString);
                    // Fetching applies the read permission check. A missing parent is rejected
                    // below, before any task starts.
                    HostList parent = DataPortal.Fetch<HostList>(new Criteria(_parentId));

                    Guid targetParentId = parent.HostListId;
                    if (targetParentId.Equals(Guid.Empty))
                    {
                        throw new HandledException(Resources.DWLIBCODE_LK0_7);
                    }

                    // The entry is registered before the task starts, so an early progress poll
                    // gets 0 instead of -1.
                    lock (syncLock)
                    {
                        runningImports.Add(importingSession, new PercentageDetails());
                    }

                    // The task builds the imported tree under parent and saves it. Its exceptions
                    // are only logged, because the command has already returned the session id.
                    var t = Task.Factory.StartNew(state =>
                        {
                            object[] parameters = (object[])state;
                            object identity = parameters[1];
                            Guid importingSessionId = (Guid)parameters[0];

                            try
                            {
                                // The caller's identity, captured in the state array when the task
                                // was started, is put into this thread's LocalContext so that
                                // CheckPermission sees it during Save.
                                ApplicationContext.LocalContext["CslaIdentity"] = identity; // set identity for the local operation; the credentials are preserved
                                this.Import(parent, hostList);
                                // One Save persists the whole tree that Import added, and each
                                // folder or host that raises its commit event increments the
                                // counter.
                                parent.Save();
                            }
                            catch (Exception ex)
                            {
                                _log.Error("Exception occured during importing host lists.", ex);
                            }
                            finally
                            {
                                // Removing the entry ends the session for ImportStatusCommand,
                                // which then returns -1, whether the import succeeded or failed.
                                lock (syncLock)
                                {
                                    if (runningImports.ContainsKey(importingSessionId))
                                    {
                                        runningImports.Remove(importingSessionId);
                                    }
                                }
                            }
                        }, 
                        new object[] { importingSession, ApplicationContext.LocalContext["CslaIdentity"] }
                    );

                    // Returned while the task may still be running.
                    _result = importingSession;
                }
                catch (Exception ex)
                {
                    _result = Guid.Empty;

                    string operation = "Import host lists failed.";
                    var logString = new StringBuilder(string.Format("{0} Exception: {1}", operation, ex.Message));
                    if (ex.InnerException != null)
                    {
                        logString.AppendFormat(" Inner Exception: {0}", ex.InnerException);
                    }
                    _log.Error(logString);
                    EventLogger.Instance.LogWarning(logString.ToString(), EventLogger.EventId.OperationFailed);
                    throw new Exception(operation, ex);
                }
            }

            /// <summary>
            /// Adds the DTO's subfolders and hosts to targetList in memory, recursing into each
            /// subfolder's HostList, and subscribes OnDatabaseAction to every new item. MaxCount
            /// grows by each level's counts, so it ends at the total number of folders and hosts.
            /// For example, 2 subfolders of 3 hosts each plus 1 top-level host gives 2 + 3 + 3 + 1
            /// = 9.
            /// </summary>
            private void Import(HostList targetList, HostListDto.HostListDto hostListItem)
            {
                if (hostListItem == null)
                {
                    return;
                }

                if (hostListItem.Subfolders != null)
                {
                    foreach (var subfolder in hostListItem.Subfolders)
                    {
                        // The new folder's FolderContents is what the recursive call below fills.
                        var f = targetList.Subfolders.Add(subfolder.FolderName);
                        f.FolderContents.OnCommitToDataSource += OnDatabaseAction;
                        this.Import(f.FolderContents, subfolder.HostList);
                    }
                    lock (syncLock)
                    {
                        // This level's subfolder count is added after the recursion has walked
                        // those subfolders.
                        runningImports[importingSession].MaxCount += hostListItem.Subfolders.Count;
                    }
                }

                if (hostListItem.Hosts != null)
                {
                    foreach (var host in hostListItem.Hosts)
                    {
                        // The protocol is mapped through the reverse table, so an unmapped value
                        // throws.
                        var h = targetList.Hosts.Add(
                            host.HostName,
                            host.DisplayName,
                            host.IpAddress,
                            ProtocolTypeFromDtoToBoMap[host.Protocol]
                        );
                        h.OnCommitToDataSource += OnDatabaseAction;
                    }
                    lock (syncLock)
                    {
                        runningImports[importingSession].MaxCount += hostListItem.Hosts.Count;
                    }
                }
            }

            private static readonly Dictionary<HostListDto.HostProtocolType, HostEntry.HostProtocolType> ProtocolTypeFromDtoToBoMap =
                new Dictionary<HostListDto.HostProtocolType, HostEntry.HostProtocolType>
                {
                    {HostListDto.HostProtocolType.MRC, HostEntry.HostProtocolType.MRC},
                    {HostListDto.HostProtocolType.RDP, HostEntry.HostProtocolType.RDP},
                    {HostListDto.HostProtocolType.VNC, HostEntry.HostProtocolType.VNC},
                    {HostListDto.HostProtocolType.KVM, HostEntry.HostProtocolType.KVM}
                };

            /// <summary>
            /// Runs for each persisted folder or host and increments this session's counter under
            /// the lock.
            /// </summary>
            private void OnDatabaseAction(object sender, EventArgs e)
            {
                lock (syncLock)
                {
                    runningImports[importingSession].Counter++;
                }
            }
        }

        /// <summary>
        /// Reads a session's import progress from runningImports on the data portal side.
        /// </summary>
        [Serializable]
        [LicenseCheckAttribute("DMRCC", false)]
        [LicenseCheckAttribute("DRSC", false)]
        private sealed class ImportStatusCommand : SecuredCommandBase<ImportStatusCommand>
        {
            private int _result = 0;

            public static int ImportState(Guid importingSession)
            {
                var cmd = DataPortal.Execute(new ImportStatusCommand(importingSession));

                return cmd._result;
            }

            private Guid _importingSession = Guid.Empty;

            private ImportStatusCommand(Guid importingSession)
            {
                _importingSession = importingSession;
            }

            protected override void DataPortal_Execute()
            {
                _log.Debug("Executing ImportStatus command");

                lock (syncLock)
                {
                    // Returns -1 for an unknown or finished session and the 0 to 100 percentage
                    // otherwise.
                    _result = runningImports.ContainsKey(_importingSession) ? runningImports[_importingSession].Percentage : -1;
                }
            }
        }
        #endregion
    }
    #endregion
}
