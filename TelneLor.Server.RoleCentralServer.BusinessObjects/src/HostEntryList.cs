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
	/// HostEntryList (editable child list).<br/>
	/// This class is a child object of <see cref="HostList"/> containing a typed list of <see cref="HostEntry"/> objects.
    /// This class is also a collection, which allows direct access by dictionary index denoting the library itself.
    /// This class defines the "Fetch" event.
	/// </summary>
	[Serializable]
    [LicenseCheck("DRSC", false, false, false, false, false)]
    [LicenseCheck("DMRCC", false, false, false, false, false)]
	public sealed class HostEntryList : BusinessListBase<HostEntryList, HostEntry>
    {
    	#region Overrides of BusinessListBase<HostEntryList,HostEntry>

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
        [Obsolete("Use 'void Add(String, String, String, HostEntry.HostProtocolType)' instead", true)]
        public new HostFolderInfo AddNew()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This collection requires dictionary based access.
        /// </summary>
        /// <param name="item"></param>
        [Obsolete("Use 'void Add(String, String, String, HostEntry.HostProtocolType)' instead", true)]
        public new void Add(HostFolderInfo item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This collection requires dictionary based access.
        /// </summary>
        /// <param name="item"></param>
        [Obsolete("Use 'void Remove(Guid)' instead", true)]
        public new void Remove(HostEntry item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Business Methods

        /// <summary>
        /// Maps HostId to entry and mirrors the base list; a duplicate HostId makes Dictionary.Add
        /// throw.
        /// </summary>
        private Dictionary<Guid, HostEntry> searchableMap = new Dictionary<Guid, HostEntry>();

        internal HostEntryList()
        {
        }

        /// <summary>
        /// Equivalent to Add(). 
        /// Use this method when using HostList as a library.
        /// </summary>
        /// <returns></returns>
        public HostEntry Add(
            string hostName, 
            string displayName, 
            string ipAddress, 
            HostEntry.HostProtocolType protocol, 
            Guid? unattendedId = null )
        {
            // The parent must be a HostList; its id becomes the parent of the new entry.
            var parent = (HostList)this.Parent;
            var newHostObject = HostEntry.NewHostEntry
                (parent.HostListId, hostName, displayName, ipAddress, protocol, unattendedId);
            // The list is updated before the map, so a duplicate HostId leaves the item in the
            // list when the map throws.
            base.Add(newHostObject);
            // Add to the management libary structure.
            searchableMap.Add(newHostObject.HostId, newHostObject);
            return newHostObject;
        }

        /// <summary>
        /// Equivalent to Remove(). 
        /// Use this method when using HostList as a library.
        /// </summary>
        /// <param name="hostId"></param>
        public void Remove(Guid hostId)
        {
            // An id that is not in the list is ignored.
            if(searchableMap.ContainsKey(hostId))
            {
                var item = searchableMap[hostId];
                base.Remove(item);
                searchableMap.Remove(hostId);
            }
        }

        /// <summary>
        /// Equivalent to RemoveAt(). 
        /// Use this method when using HostList as a library.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            // Reads the id first; a bad index throws before either collection changes.
            searchableMap.Remove(this[index].HostId);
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
        /// <param name="folderId">The parent object of the Hostlists</param>
        /// <returns>The readonly collection of host entry objects contained within the folder.</returns>
        internal static HostEntryList GetHostEntryList(Guid folderId)
        {
            return DataPortal.Fetch<HostEntryList>(folderId);
        }

        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Raised whenever the Fetch() method is called upon this Child List.
        /// Child objects may not define this Delegate.
        /// </summary>
        /// <param name="parentId">PKey of the parent object of this child list.</param>
        void DataPortal_Fetch(Guid parentId)
        {
            // Fetch from database.
            log.DebugFormat("Fetching list of folder information for ParentId '{0}' from the Central Server.", parentId);
            try
            {
                // Events stay off while rows stream in and are always restored in finally.
                this.RaiseListChangedEvents = false;
                using (var cm = new CslaTransactionManager())
                {
                    IHostEntryDAL dataAccess = ServiceProvider.GetOrRegisterObject<IHostEntryDAL, HostEntryDAL>();
                    dataAccess.GetByParent(
                        cm.Connection,
                        parentId,
                        (reader) =>
                            {
                                // Marked old, this is the fetch event.
                                var newItem = new HostEntry(reader);
                                // Each row from the reader becomes one HostEntry, which is added
                                // to both the list and the map.
                                base.Add(newItem);
                                // Update lookup memory structure.
                                searchableMap.Add(newItem.HostId, newItem);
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
