/*
 * Exposes host list folder operations as WCF calls and forwards each one to an IHostListProcessor.
 * Every operation deserializes its ticket into a WcfIdentity and makes the processor call inside a
 * using block, so the identity lasts exactly as long as that call. Structured data is sent as XML
 * from XmlHelper that is then zip-encoded. Inputs are therefore decoded first and deserialized
 * second, and folder results are serialized first and encoded second. Export and import bytes pass
 * through unchanged, because the processor produces and consumes them itself.
 */
using System;
using System.ServiceModel;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.RoleCentralServer.Services.Implementation.HostLists;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.Interfaces;
using HostListDto = TelneLor.Server.Common.HostListDto;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    /// <summary>
    /// PerCall gives each request its own service instance, and therefore its own processor.
    /// Concurrent calls are allowed, but they never share processor state.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall,
                     ConcurrencyMode = ConcurrencyMode.Multiple,
                     Namespace = "http://www.valtemex.com/telnelor/oti/centralserver")]
    public class HostListService : CentralServerServiceBase, ICentralServerHostList
    {
        /// <summary>
        /// Assigned a default in the constructor and used by every operation. Replacing it changes
        /// where all calls on this instance are routed.
        /// </summary>
        public IHostListProcessor HostListProcessor { get; set; }

        public HostListService(ISWLogger logger)
            : base(logger)
        {
            HostListProcessor = new HostListProcessor();
        }

        [TicketValidation]
        public byte[] GetRootHostList(HostListType listType, byte[] ticket)
        {
            // This is the only operation that reads the identity's UserId, which picks the owner
            // when a personal root is requested.
            using (var wcfIdentity = new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                var result = HostListProcessor.GetRootHostList(listType, wcfIdentity.UserId);
                // The result is XML-serialized first and zip-encoded second, so the client has to
                // unzip before it deserializes.
                return ZipHelper.Encode(XmlHelper<HostListDto.HostListDto>.Serialize(result));
            }
        }

        [TicketValidation]
        public byte[] GetSubfolder(Guid listId, byte[] ticket)
        {
            // The identity is not referenced by name here, but its scope still wraps the processor
            // call.
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                var result = HostListProcessor.GetSubfolder(listId);
                return ZipHelper.Encode(XmlHelper<HostListDto.HostListDto>.Serialize(result));
            }
        }

        [TicketValidation]
        public byte[] AddSubfolderWithHosts(Guid parentId, byte[] listData, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // The input arrives as zipped XML; it is decoded first and then deserialized into
                // a folder DTO.
                var inputDto = XmlHelper<HostListDto.HostListDto>.Deserialize(ZipHelper.Decode(listData));
                var result = HostListProcessor.AddSubfolderWithHosts(parentId, inputDto);
                return ZipHelper.Encode(XmlHelper<HostListDto.HostListDto>.Serialize(result));
            }
        }

        [TicketValidation]
        public string AddSubfolder(Guid parentId, string name, byte[] ticket)
        {
            string hostListId;

            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // The new Guid is returned as a string through ToString, in its hyphenated
                // 36-character form.
                hostListId = HostListProcessor.AddSubfolder(parentId, name).ToString();
            }

            // Returned after the using block has ended, so the identity is disposed before the
            // response is sent.
            return hostListId;
        }

        [TicketValidation]
        public string AddHost(Guid parentId, byte[] hostData, byte[] ticket)
        {
            HostListDto.HostDto inputData;
            string hostId;

            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // A single host DTO rather than a folder DTO, decoded in the same order.
                inputData = XmlHelper<HostListDto.HostDto>.Deserialize(ZipHelper.Decode(hostData));
                hostId = HostListProcessor.AddHost(parentId, inputData).ToString();
            }

            return hostId;
        }

        [TicketValidation]
        public void UpdateHost(byte[] hostData, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // The HostId inside the DTO chooses which existing host gets overwritten.
                var inputData = XmlHelper<HostListDto.HostDto>.Deserialize(ZipHelper.Decode(hostData));
                HostListProcessor.UpdateHost(inputData);
            }
        }

        [TicketValidation]
        public void MoveHost(Guid hostId, Guid newParentId, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                HostListProcessor.MoveHost(hostId, newParentId);
            }
        }

        [TicketValidation]
        public void RenameSubfolder(Guid listId, string newName, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                HostListProcessor.RenameSubfolder(listId, newName);
            }
        }

        [TicketValidation]
        public byte[] AddHosts(Guid parentId, byte[] hostEntries, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                var inputDto = XmlHelper<HostListDto.HostListDto>.Deserialize(ZipHelper.Decode(hostEntries));
                // Returns the whole parent folder after the hosts are added, not just the new
                // entries.
                var result = HostListProcessor.AddHosts(parentId, inputDto);
                return ZipHelper.Encode(XmlHelper<HostListDto.HostListDto>.Serialize(result));
            }
        }

        [TicketValidation]
        public void DeleteHostEntry(Guid hostId, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                HostListProcessor.DeleteHostEntry(hostId);
            }
        }

        [TicketValidation]
        public void DeleteSubfolder(Guid listId, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                HostListProcessor.DeleteSubfolder(listId);
            }
        }

        [TicketValidation]
        public byte[] MoveSubfolder(Guid listId, Guid oldParentId, Guid newParentId, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // The response is the destination folder, reloaded after the move.
                var result = HostListProcessor.MoveSubfolder(listId, oldParentId, newParentId);
                return ZipHelper.Encode(XmlHelper<HostListDto.HostListDto>.Serialize(result));
            }
        }

        [TicketValidation]
        public byte[] CopySubfolder(Guid listId, Guid newParentId, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                var result = HostListProcessor.CopySubfolder(listId, newParentId);
                return ZipHelper.Encode(XmlHelper<HostListDto.HostListDto>.Serialize(result));
            }
        }

        [TicketValidation]
        public byte[] ExportHostList(Guid listId, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // The processor already returns compressed bytes, so no XML or zip step is applied
                // here.
                return HostListProcessor.ExportHostList(listId);
            }
        }

        [TicketValidation]
        public byte[] ImportHostList(Guid parentListId, byte[] listData, FileFormatEnum fileFormat, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // These bytes come from ToByteArray on the processor's import result.
                // ImportingProgress expects the same bytes back so it can rebuild a Guid from
                // them.
                return HostListProcessor.ImportHostList(parentListId, listData, fileFormat);
            }
        }

        [TicketValidation]
        public int ImportingProgress(byte[] importSessionId, byte[] ticket)
        {
            using (new WcfIdentity(TicketHelper.DeserializeTicket(ticket)))
            {
                // new Guid(byte[]) throws ArgumentException unless the array holds exactly 16
                // bytes, so clients must send the session bytes back unchanged.
                return HostListProcessor.ImportingProgress(new Guid(importSessionId));
            }
        }
    }
}
