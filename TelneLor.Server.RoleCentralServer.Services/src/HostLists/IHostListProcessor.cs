/*
 * Declares the host-list operations, which address folders and hosts by Guid and mostly return
 * HostListDto trees. Adding a subfolder or host returns the new entry's Guid. Export returns
 * bytes. Import takes a parent list id, raw bytes and a FileFormatEnum, and returns bytes.
 * ImportingProgress takes an import session Guid and returns an int.
 */
using System;

using TelneLor.Server.Common;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation.HostLists
{
    public interface IHostListProcessor
    {
        HostListDto GetRootHostList(HostListType listType, Guid owner);

        HostListDto GetSubfolder(Guid listId);

        Guid AddSubfolder(Guid parentId, string name);

        HostListDto AddSubfolderWithHosts(Guid parentId, HostListDto inputDto);

        HostListDto AddHosts(Guid parentId, HostListDto inputDto);

        Guid AddHost(Guid parentId, HostDto inputDto);

        void UpdateHost(HostDto inputDto);

        void MoveHost(Guid hostId, Guid newParentId);

        void DeleteHostEntry(Guid hostId);

        void DeleteSubfolder(Guid listId);

        void RenameSubfolder(Guid listId, string newName);

        HostListDto MoveSubfolder(Guid listId, Guid oldParentId, Guid newParentId);

        HostListDto CopySubfolder(Guid listId, Guid newParentId);

        byte[] ExportHostList(Guid listId);

        byte[] ImportHostList(Guid parentListId, byte[] listData, FileFormatEnum fileType);

        int ImportingProgress(Guid importSessionId);
    }
}
