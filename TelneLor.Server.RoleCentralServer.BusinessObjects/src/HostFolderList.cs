using System;
using System.Collections.Generic;
using System.Linq;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using Csla;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
	/// <summary>
	/// HostFolderList (editable child list).<br/>
	/// This class is a child object of <see cref="HostList"/> containing a typed list of <see cref="HostFolderInfo"/> objects.
    /// This class is also a collection, which allows direct access by dictionary index denoting the library itself.
	/// </summary>
	[Serializable]
    [LicenseCheck("DMRCC", false, false, false, false, false)]
    [LicenseCheck("DRSC", false, false, false, false, false)]
	public sealed class HostFolderList : BusinessListBase<HostFolderList, HostFolderInfo>
    {
    	#region Overrides of BusinessListBase<HostFolderList,HostFolderInfo>

        /// <summary>
        /// Use this list as a child collection only.
        /// </summary>
        /// <returns></returns>
        [Obsolete("this method cannot be used in the current context. Use parent object to save your changes.", true)]
        public new HostFolderList Save()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Exists only for a child collection.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Use 'void Add(string)' instead", true)]
        public new HostFolderInfo AddNew()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This collection requires dictionary based access.
        /// </summary>
        /// <param name="item"></param>
        [Obsolete("Use 'void Add(string)' instead", true)]
        public new void Add(HostFolderInfo item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This collection requires dictionary based access.
        /// </summary>
        /// <param name="item"></param>
        [Obsolete("Use 'void Remove(Guid)' instead", true)]
        public new void Remove(HostFolderInfo item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Business Methods

        /// <summary>
        /// Kept in step with the base list by every Add, Remove, RemoveAt, Clear and Fetch here; a
        /// duplicate HostListId makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<Guid, HostFolderInfo> searchableMap = new Dictionary<Guid, HostFolderInfo>();

        internal HostFolderList()
        {
        }

        /// <summary>
        /// This method allows for easy access to the HostList inside child lists by index.
        /// </summary>
        /// <param name="folderName">Name of the new folder.</param>
        /// <returns></returns>
        public HostFolderInfo Add(string folderName)
        {
            // The parent must be a HostList; it supplies the type, owner and parent id of the new
            // folder.
            var parent = (HostList)this.Parent;
            var newFolderInformationObject = HostFolderInfo.NewHostFolderInfo
                    (parent.ListType, parent.Owner, parent.HostListId, folderName);
            // Added to the base list before the map, so if the map throws on a duplicate id, the
            // item is already in the list.
            base.Add(newFolderInformationObject);
            searchableMap.Add(newFolderInformationObject.HostListId, newFolderInformationObject);
            return newFolderInformationObject;
        }

        /// <summary>
        /// Equivalent to Remove(). 
        /// Use this method when using HostList as a library.
        /// </summary>
        /// <param name="hostListId">PK to the HostList.</param>
        public void Remove(Guid hostListId)
        {
            // An unknown id is silently ignored.
            if(searchableMap.ContainsKey(hostListId))
            {
                var item = searchableMap[hostListId];
                base.Remove(item);
                searchableMap.Remove(hostListId);
            }
        }

        /// <summary>
        /// Equivalent to RemoveAt(). 
        /// Use this method when using HostList as a library.
        /// </summary>
        /// <param name="index">List index of the HostList.</param>
        public void RemoveAt(int index)
        {
            // Reads the id before removing the item; an out-of-range index throws before either
            // collection changes.
            searchableMap.Remove(this[index].HostListId);
            base.RemoveAt(index);
        }

        /// <summary>
        /// Equivalent to Clear(). 
        /// Use this method when using HostList as a library.
        /// </summary>
        public void Clear()
        {
            searchableMap.Clear();
            base.Clear();
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Retrieves a list HostListInfo control objects for a given parent (group or folder).
        /// Note: This only populates the metadata for each hostlist, not retrieving the host list contents
        /// itself. 
        /// </summary>
        /// <param name="parentId">The parent object of the Hostlists</param>
        internal static HostFolderList GetHostFolderList(Guid parentId)
        {
            return DataPortal.Fetch<HostFolderList>(parentId);
        }

        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Raised whenever the Fetch() method is called upon this Child List.
        /// Child objects may not define this Delegate.
        /// </summary>
        /// <param name="parentId">PK of the parent object of this child list.</param>
        void DataPortal_Fetch(Guid parentId)
        {
            log.DebugFormat("Fetching list of folder information for ParentId '{0}' from the Central Server.", parentId);
            try
            {
                // Change events are suppressed during bulk load and always restored in finally,
                // even on failure.
                this.RaiseListChangedEvents = false;

                // Obtain connection.
                using (var cm = new CslaTransactionManager())
                {
                    // Obtain the data access layer.
                    var accessLayer = ServiceProvider.GetOrRegisterObject<IHostListsDAL, HostListsDAL>();

                    accessLayer.HostFolderList_Fetch(
                        cm.Connection, 
                        parentId, 
                        (names, subfolderCounts, hostCounts) =>
                        {
                            // Each folder missing from a count dictionary is given a count of 0.
                            foreach (var folder in names)
                            {
                                // Set subfolder counts. 
                                int subfolderCount = subfolderCounts.ContainsKey(folder.Key) ? subfolderCounts[folder.Key] : 0;

                                // Set the host counts
                                int hostCount = hostCounts.ContainsKey(folder.Key) ? hostCounts[folder.Key] : 0;

                                // Populate the control object.
                                var hostListControl = new HostFolderInfo(
                                    folder.Key, 
                                    folder.Value, 
                                    subfolderCount, 
                                    hostCount);

                                // The control object is already marked old.
                                // This will allow us to support lazy loading of actual contents.
                                base.Add(hostListControl);

                                // Save in dictionary.
                                searchableMap.Add(hostListControl.HostListId, hostListControl);
                            }
                        });
                }
            }
            finally
            {
                this.RaiseListChangedEvents = true;
            }
        }

        #endregion

        
    }
}
