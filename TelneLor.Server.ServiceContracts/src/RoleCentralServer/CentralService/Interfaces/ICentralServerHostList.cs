using System;
using System.ServiceModel;
using TelneLor.Server.Common;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts; 

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.Interfaces
{
    [ServiceContract(Namespace = Constants.DefaultContractNamespace,
       SessionMode = SessionMode.NotAllowed, Name = "HostListManagement")]
    public interface ICentralServerHostList
    {
        /// <summary>
        /// Host list management, exposed under the contract name HostListManagement. Every call
        /// carries the ticket, lists and hosts are addressed by Guid, and the root Guids also
        /// arrive in AuthenticateOutput. Host entries and list contents travel as opaque byte
        /// arrays whose format this contract does not define.
        /// </summary>
        [OperationContract]
        byte [] GetRootHostList([MessageParameter(Name = "listType")] HostListType listType, byte[] ticket);

        [OperationContract]
        byte[] GetSubfolder(Guid listId, byte[] ticket);

        [OperationContract]
        byte[] AddSubfolderWithHosts(Guid parentId, byte[] listData, byte[] ticket);

        [OperationContract]
        string AddSubfolder(Guid parentId, string name, byte[] ticket);

        [OperationContract]
        byte[] AddHosts(Guid parentId, byte[] hostEntries, byte[] ticket);

        [OperationContract]
        string AddHost(Guid parentId, byte[] hostEntry, byte[] ticket);

        [OperationContract]
        void UpdateHost(byte[] hostEntry, byte[] ticket);

        [OperationContract]
        void MoveHost(Guid hostId, Guid newParentId, byte[] ticket);

        [OperationContract]
        void RenameSubfolder(Guid listId, string newName, byte[] ticket);

        [OperationContract]
        void DeleteHostEntry(Guid hostId, byte[] ticket);

        [OperationContract]
        void DeleteSubfolder(Guid listId, byte[] ticket);

        /// <summary>
        /// Unlike MoveHost, this takes the old parent id as well as the new one.
        /// </summary>
        [OperationContract]
        byte[] MoveSubfolder(Guid listId, Guid oldParentId, Guid newParentId, byte [] ticket);

        [OperationContract]
        byte[] CopySubfolder(Guid listId, Guid newParentId, byte[] ticket);

        [OperationContract]
        byte[] ExportHostList(Guid listId, byte[] ticket);

        [OperationContract]
        byte [] ImportHostList(Guid parentListId, byte [] listData, FileFormatEnum fileFormat, byte[] ticket);

        /// <summary>
        /// Progress is looked up by a byte-array import session id rather than a Guid.
        /// </summary>
        [OperationContract]
        int ImportingProgress(byte [] importSessionId, byte [] ticket);
    }
}
