using System;
using TelneLor.Server.BusinessObjects;
using Csla;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.Common; //for SWLogger

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
	/// <summary>
	/// HostFolderInfo (editable child list).<br/>
	/// This class is an item of <see cref="HostFolderList"/> collection.
	/// </summary>
	[Serializable]
    [LicenseCheck("DRSC", false, false, false, false, false)]
    [LicenseCheck("DMRCC", false, false, false, false, false)]
	public sealed class HostFolderInfo : BusinessBase<HostFolderInfo>
	{
		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();
        
        #region Business Properties and Methods

        /// <summary>
        /// Null until FolderContents is first read or Child_Create assigns it; IsContentLoaded,
        /// IsValid and IsDirty all key off this field.
        /// </summary>
        private HostList _folderContents;

        /// <summary>
        /// Indicates whether the folder contents have already been loaded.
        /// </summary>
        public bool IsContentLoaded { get { return (this._folderContents != null); } }

        /// <summary>
        /// This getter allows lazy loading.
        /// Once this property has been accessed, 
        /// it becomes populated and the services
        /// can be accessed through FolderName, SubfolderCollection, and
        /// Hosts (the 3 properties defined below).
        /// </summary>
        public HostList FolderContents
        {
            // The first read calls HostList.GetFolder, so merely reading this property loads the
            // whole folder.
            get
            {
                // Lazy Loaded!
                if(this._folderContents == null) 
                    this._folderContents = HostList.GetFolder(HostListId);
                return this._folderContents;
            }
            internal set { _folderContents = value; }
        }
        
        #region IsContentLoaded Check
        /// <summary>
        /// Maintains metadata about <see cref="FolderName"/> property.
        /// </summary>
        private static readonly PropertyInfo<string> FolderNameProp = RegisterProperty<string>(c => c.FolderName);

        /// <summary>
        /// Returns the HostList.Name property of the folder contents.
        /// This is metadata for the folder.
        /// </summary>
        public string FolderName
        {
            get 
            {
                // Before contents load, the cached name from the lightweight fetch is returned;
                // afterwards the live name is, so renames show up.
                return this.IsContentLoaded ? this.FolderContents.FolderName : this.GetProperty(FolderNameProp);
            }
        }

        /// <summary>
        /// Maintains metadata about <see cref="HostCount"/> property.
        /// </summary>
        private static readonly PropertyInfo<int> HostCountProp = RegisterProperty<int>(c => c.HostCount);

        /// <summary>
        /// Returns the number of hosts in the folder.
        /// </summary>
        public int HostCount
        {
            get 
            {
                // Once contents are loaded, the live host count replaces the cached count, so
                // adding hosts to a loaded folder changes this value.
                return this.IsContentLoaded ? this.FolderContents.Hosts.Count : this.GetProperty(HostCountProp);
            }
        }

        /// <summary>
        /// Maintains metadata about <see cref="SubfolderCount"/> property.
        /// </summary>
        private static readonly PropertyInfo<int> SubfolderCountProp = RegisterProperty<int>(c => c.SubfolderCount);

        /// <summary>
        /// Returns the Subfolders.Count() propery.
        /// </summary>
        public int SubfolderCount
        {
            get 
            {
                // Same rule as HostCount: the cached count is used only until contents are loaded.
                return this.IsContentLoaded ? this.FolderContents.Subfolders.Count : this.GetProperty(SubfolderCountProp);
            }
        }

        /// <summary>
        /// Maintains metadata about <see cref="HostListId"/> property.
        /// </summary>
        private static readonly PropertyInfo<Guid> HostListIdProp = RegisterProperty<Guid>(c => c.HostListId);

        public Guid HostListId
        {
            get { return this.GetProperty(HostListIdProp); }
        }

        
        #endregion

        #endregion

        public override bool IsValid
        {
            get
            {
                // An unloaded folder cannot have invalid contents, so only loaded contents are
                // checked; this check must not read FolderContents first, or it would trigger a
                // load.
                bool blnReturn = 
                    base.IsValid
                    && (!this.IsContentLoaded || this.FolderContents.IsValid);
                return blnReturn;
            }
        }

        private HostFolderInfo()
        {
            // This prevents the BusinessListBase from adding
            // this item to the bigRootList "Action Queue"
            // Use 'this.MarkAsChild();' to make this managed by 
            // The BusinessListBase.
            this.MarkAsChild();
        }

        /// <summary>
        /// Builds a folder entry from cached metadata only; contents stay null until first read.
        /// </summary>
        internal HostFolderInfo(Guid hostListId, string folderName, int subfolderCount, int hostCount)
            : this()
        {
            // Fetch, a lightweight version of this object, with no Hosts or Subfolders.
            using (this.BypassPropertyChecks)
            {
                this.LoadProperty(FolderNameProp, folderName);
                this.LoadProperty(SubfolderCountProp, subfolderCount);
                this.LoadProperty(HostCountProp, hostCount);
                this.LoadProperty(HostListIdProp, hostListId);
                // Marked old so the parent list treats it as existing and does not insert it on
                // save.
                this.MarkOld();
                _log.DebugFormat("HostFolderInfo() HostListId: [{0}] FolderName: [{1}] SubfolderCount: [{2}] HostCount: [{3}]", this.HostListId, this.FolderName, this.SubfolderCount, this.HostCount);
            }
        }

        public override bool IsDirty
        {
            get
            {
                // If this object is dirty itself, or contents were never loaded, there is nothing
                // more to check; the IsContentLoaded test also keeps this from triggering a lazy
                // load.
                if(base.IsDirty || !this.IsContentLoaded)
                    return base.IsDirty;
                
                // Else, the underlying folder contents might be dirty.
                return this.FolderContents.IsDirty;
            }
        }

        /// <summary>
        /// This method is to be accessed internally by any child lists.
        /// </summary>
        internal static HostFolderInfo NewHostFolderInfo(HostList.HostListType type, Guid owner, Guid parentId, string folderName)
        {
            return DataPortal.CreateChild<HostFolderInfo>(new HostList.Criteria(type, owner, parentId, folderName));
        }

        /// <summary>
        /// A new folder starts empty, so the counts are zero; assigning FolderContents makes it
        /// count as loaded, so later counts come from the live contents.
        /// </summary>
        private void Child_Create(HostList.Criteria criteria)
        {
            var folderContents = DataPortal.Create<HostList>(criteria);
            this.LoadProperty(FolderNameProp, folderContents.FolderName);
            this.LoadProperty(SubfolderCountProp, 0);
            this.LoadProperty(HostCountProp, 0);
            this.LoadProperty(HostListIdProp, folderContents.HostListId);
            // Must follow the LoadProperty calls; after this, the name and counts are read from
            // folderContents, not from the cached values.
            this.FolderContents = folderContents;
            base.Child_Create();
        }

        #region Data Access methods

        #region Insert
        /// <summary>
        /// Inserts a new HostFolderInfo object in the database.
        /// </summary>
        /// <param name="parent">The HostFolderList parent object.</param>
        private void Child_Insert(object parent)
        {
                // Insert and update both just save the underlying HostList; this entry has no
                // storage of its own.
                this.FolderContents = this.FolderContents.Save();
        }

        #endregion

        #region Update
        /// <summary>
        /// Updates in the database all changes made to the HostFolderInfo object.
        /// </summary>
        /// <param name="parent">The HostFolderList parent object.</param>
        private void Child_Update(object parent)
        {
                this.FolderContents = this.FolderContents.Save();
        }

        #endregion

        #region Delete Self

        /// <summary>
        /// Self deletes the HostFolderInfo object from database.
        /// Yes, recursion is the fun part.  
        /// </summary>
        /// <param name="parent">The HostFolderList parent object.</param>
        private void Child_DeleteSelf(object parent)
        {
            // Reading FolderContents here may first load the folder, because a HostList must be
            // fetched before it can be marked deleted and saved.
            this.FolderContents.Delete();
            this.FolderContents.Save();

        }

        #endregion

        #endregion

        
	}
}
