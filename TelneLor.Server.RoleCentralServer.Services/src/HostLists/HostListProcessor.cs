/*
 * Carries out host list folder operations on the HostList and HostEntry business objects and
 * converts folders into DTOs for the service layer. Most write operations load a folder with
 * GetFolder, change its Subfolders or Hosts in memory and then call Save. Moves, host deletion,
 * export, import and progress queries go straight to static business-object methods instead.
 * Protocol values from DTOs are translated through a fixed map before they reach the business
 * objects. Methods that return a folder DTO reload or reuse the saved folder, so the caller sees
 * the state after the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.Strings;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation.HostLists
{
    public class HostListProcessor : IHostListProcessor
    {
        /// <summary>
        /// Maps each of the four DTO protocols to its business-object counterpart. A protocol
        /// missing from this map makes the indexer throw KeyNotFoundException before Save is
        /// reached.
        /// </summary>
        private static readonly Dictionary<HostProtocolType, HostEntry.HostProtocolType> ProtocolTypeFromDtoToBoMap =
            new Dictionary
                <HostProtocolType, HostEntry.HostProtocolType>
            {
                { HostProtocolType.MRC, HostEntry.HostProtocolType.MRC },
                { HostProtocolType.RDP, HostEntry.HostProtocolType.RDP },
                { HostProtocolType.VNC, HostEntry.HostProtocolType.VNC },
                { HostProtocolType.KVM, HostEntry.HostProtocolType.KVM },
            };

        public HostListDto GetRootHostList(HostListType listType, Guid owner)
        {
            // Any list type other than Global falls through to the owner's personal root.
            var listObject = listType == HostListType.Global ? BusinessObjects.HostList.GetGlobalRoot()
                                               : BusinessObjects.HostList.GetPersonalRoot(owner);
            var json = BusinessObjects.HostList.ConvertToDto(listObject);
            return json;
        }

        public HostListDto GetSubfolder(Guid listId)
        {
            var listObject = BusinessObjects.HostList.GetFolder(listId);
            var json = BusinessObjects.HostList.ConvertToDto(listObject);
            return json;
        }

        public Guid AddSubfolder(Guid parentId, string name)
        {
            var hostList = BusinessObjects.HostList.GetFolder(parentId);
            // The new subfolder's id is read from the added object; the value returned by Save is
            // not used here.
            var newSubfolder = hostList.Subfolders.Add(name);
            hostList.Save();
            return newSubfolder.HostListId;
        }

        public HostListDto AddSubfolderWithHosts(Guid parentId, HostListDto inputDto)
        {
            var hostList = BusinessObjects.HostList.GetFolder(parentId);

            // Hosts are added before subfolders. Both calls always run, because their results are
            // stored before being combined.
            var wereHostsAdded = AddHostEntries(hostList, inputDto);
            var wereSubfoldersAdded = AddSubfolderEntries(hostList, inputDto);

            // Save runs only when at least one entry was added. When nothing was added, the folder
            // is converted exactly as it was loaded.
            if (wereHostsAdded || wereSubfoldersAdded)
            {
                // The folder is replaced with Save's return value, so the DTO below is built from
                // the saved object.
                hostList = hostList.Save();
            }

            var output = BusinessObjects.HostList.ConvertToDto(hostList);
            return output;
        }

        public void RenameSubfolder(Guid listId, string newName)
        {
            var hostList = BusinessObjects.HostList.GetFolder(listId);
            hostList.FolderName = newName;
            hostList.Save();
        }

        public HostListDto AddHosts(Guid parentId, HostListDto inputDto)
        {
            var hostList = BusinessObjects.HostList.GetFolder(parentId);

            if (AddHostEntries(hostList, inputDto))
            {
                hostList = hostList.Save();
            }
            var output = BusinessObjects.HostList.ConvertToDto(hostList);
            return output;
        }

        public Guid AddHost(Guid parentId, HostDto inputDto)
        {
            var hostList = BusinessObjects.HostList.GetFolder(parentId);
            var newHost = hostList.Hosts.Add(inputDto.HostName, inputDto.DisplayName, inputDto.IpAddress,
                                             ProtocolTypeFromDtoToBoMap[inputDto.Protocol], inputDto.UnattendedId);
            hostList.Save();

            return newHost.HostId;
        }

        public void UpdateHost(HostDto inputDto)
        {
            var hostEntry = HostEntry.GetHostEntry(inputDto.HostId);
            // A null entry and an entry with an empty HostId are both treated as not found.
            if (hostEntry == null || hostEntry.HostId.Equals(Guid.Empty))
            {
                throw new HandledException(Resources.DWLIBCODE_JK0_1);
            }

            var hostList = BusinessObjects.HostList.GetFolder(hostEntry.ParentId);
            if (hostList == null)
            {
                throw new HandledException(Resources.DWLIBCODE_JK0_2);
            }

            // Looks the host up again inside the loaded folder, so the change is persisted through
            // that folder's Save. If several entries share the id, only the first one is updated.
            var updatedItem = hostList.Hosts.Where(entry => entry.HostId == inputDto.HostId)
                .Select(entry => entry).ToList();

            // Raises the same not-found message as above when the folder does not list the host.
            if (updatedItem.Count == 0)
            {
                throw new HandledException(Resources.DWLIBCODE_JK0_1);
            }

            var item = updatedItem[0];
            // Only the name, display name, address and protocol are copied; UnattendedId keeps its
            // stored value.
            item.HostName = inputDto.HostName;
            item.DisplayName = inputDto.DisplayName;
            item.IpAddress = inputDto.IpAddress;
            item.Protocol = ProtocolTypeFromDtoToBoMap[inputDto.Protocol];

            hostList.Save();
        }

        public void MoveHost(Guid hostId, Guid newParentId)
        {
            // Delegates entirely to HostEntry; no folder is loaded or saved here.
            HostEntry.MoveHostEntry(hostId, newParentId);
        }

        public void DeleteHostEntry(Guid hostId)
        {
            HostEntry.DeleteHostEntry(hostId);
        }

        public void DeleteSubfolder(Guid listId)
        {
            var hostList = BusinessObjects.HostList.GetFolder(listId);
            hostList.Delete();
            hostList.Save();
        }

        public HostListDto MoveSubfolder(Guid listId, Guid oldParentId, Guid newParentId)
        {
            // Returns the destination folder reloaded after the move, so the moved subfolder
            // appears under it.
            BusinessObjects.HostList.MoveSubfolder(listId, oldParentId, newParentId);
            return GetSubfolder(newParentId);
        }

        public HostListDto CopySubfolder(Guid listId, Guid newParentId)
        {
            var listObject = BusinessObjects.HostList.GetFolder(listId);
            // The source's current parent is looked up first because CopySubfolder takes it as an
            // argument, while the caller supplies only the destination.
            BusinessObjects.HostList.CopySubfolder(listId, listObject.ParentId, newParentId);
            return GetSubfolder(newParentId);
        }

        public byte[] ExportHostList(Guid listId)
        {
            var result = BusinessObjects.HostList.ExportHostListCompressed(listId);
            return result;
        }

        public byte[] ImportHostList(Guid parentListId, byte[] listData, FileFormatEnum fileType)
        {
            var result = BusinessObjects.HostList.ImportHostListWithCompression(listData, fileType, parentListId);
            // ToByteArray turns the import result into the bytes the service returns to the client
            // for later progress queries.
            return result.ToByteArray();
        }

        public int ImportingProgress(Guid importSessionId)
        {
            return BusinessObjects.HostList.ImportingProgress(importSessionId);
        }

        private bool AddSubfolderEntries(BusinessObjects.HostList targetList, HostListDto inputDto)
        {
            // Stays false when Subfolders is null or empty, which lets the caller skip Save.
            var wereAdded = false;
            if (inputDto.Subfolders != null)
            {
                foreach (var subfolderDto in inputDto.Subfolders)
                {
                    // Only FolderName is copied; any hosts or subfolders nested inside the DTO are
                    // not read.
                    targetList.Subfolders.Add(subfolderDto.FolderName);
                    wereAdded = true;
                }
            }
            return wereAdded;
        }

        private bool AddHostEntries(BusinessObjects.HostList targetList, HostListDto inputDto)
        {
            var wereAdded = false;
            if (inputDto.Hosts != null)
            {
                foreach (var entry in inputDto.Hosts)
                {
                    // Each host goes through the protocol map. An unmapped protocol ends the loop,
                    // and hosts added before it exist only in memory.
                    targetList.Hosts.Add(entry.HostName, entry.DisplayName, entry.IpAddress,
                    ProtocolTypeFromDtoToBoMap[entry.Protocol], entry.UnattendedId);
                    wereAdded = true;
                }
            }
            return wereAdded;
        }
    }
}
