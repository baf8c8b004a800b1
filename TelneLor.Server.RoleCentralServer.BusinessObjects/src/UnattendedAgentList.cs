/*
 * Reads unattended agents from the central server's data layer in three forms: a CSLA read-only
 * list of business objects, protobuf-encoded lists of DTOs, and a count. Most public static entry
 * points send either a Criteria object or a private command through the CSLA DataPortal. The fetch
 * method or command then resolves the agent DAL from the service provider, filters by status
 * inside the DAL call and by online flag in memory, and returns the result. DTO commands store
 * their results as protobuf bytes in a field, and a static wrapper decodes those bytes back into a
 * list. ApproveAll reuses the filtered fetch to approve pending agents one at a time, for as long
 * as the auto-approval setting stays on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Csla;
using Csla.Data;
using TelneLor.Server.BusinessObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    using Common = TelneLor.Server.Common;
    using Interfaces = TelneLor.Server.Interfaces;
    using Observables = TelneLor.Server.BusinessObjects.Observables;

    [Serializable]
    [TelneLor.Server.Interfaces.LicenseCheck("DRSC", false)]
    [TelneLor.Server.Interfaces.LicenseCheck("DMRCC", false)]
    public sealed class UnattendedAgentList
        : ReadOnlyListBase<UnattendedAgentList, UnattendedAgent>
    {
        /// <summary>
        /// One logger shared by the list and every nested command in this class.
        /// </summary>
        [NonSerialized]
        private static readonly Interfaces.ISWLogger Log = new Common.SWLogger();

        /// <summary>
        /// Sends a Criteria through DataPortal.Fetch, which CSLA routes to the DataPortal_Fetch
        /// overload that takes Criteria. A null argument means that filter is not applied, so
        /// (null, null) returns agents of every status and online state.
        /// </summary>
        public static UnattendedAgentList GetUnattendedAgentsByFilter(bool? isOnline, UnattendedAgent.AgentStatus? status)
        {
            UnattendedAgentList list =
                DataPortal
                    .Fetch<UnattendedAgentList>(new Criteria(isOnline, status));
            return list;
        }

        /// <summary>
        /// Carries the fetch filter across the data portal, which is why it is serializable; both
        /// properties are set once, in the constructor.
        /// </summary>
        [Serializable]
        public class Criteria
        {
            public bool? IsOnline { get; private set; }
            public UnattendedAgent.AgentStatus? Status { get; private set; }

            public Criteria(bool? isOnline, UnattendedAgent.AgentStatus? status)
            {
                IsOnline = isOnline;
                Status = status;
            }
        }

        public static bool TryGetUnattendedAgentsListId(out Guid unattendedAgentsListId)
        {
            Log.Debug("TryGetUnattendedAgentsListId is Not Implemented.");
            unattendedAgentsListId = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Private, so callers get lists through GetUnattendedAgentsByFilter instead of
        /// constructing them.
        /// </summary>
        private UnattendedAgentList()
        {
        }

        [Serializable]
        [Interfaces.LicenseCheck("DRSC", false)]
        [Interfaces.LicenseCheck("DMRCC", false)]
        private sealed class GetUnattendedAgentsAsDTOCommand
            : SecuredCommandBase<GetUnattendedAgentsAsDTOCommand>
        {
            /// <summary>
            /// Set by DataPortal_Execute to the protobuf-encoded agent list and read back by the
            /// static factory; it stays null until execution assigns it.
            /// </summary>
            private byte[] data;
            private readonly UnattendedAgent.SearchCriteria criteria;

            /// <summary>
            /// The result is read from the command instance that DataPortal.Execute returns,
            /// because under CSLA that instance can differ from the one passed in.
            /// </summary>
            public static byte[] GetUnattendedAgentsAsDTO(UnattendedAgent.SearchCriteria criteria)
            {
                GetUnattendedAgentsAsDTOCommand command = DataPortal.Execute(new GetUnattendedAgentsAsDTOCommand(criteria));
                return command.data;
            }

            private GetUnattendedAgentsAsDTOCommand(UnattendedAgent.SearchCriteria criteria)
            {
                this.criteria = criteria;
            }

            /// <summary>
            /// Status is pushed into the DAL query, while the online flag is checked for each row
            /// after its DTO is built. For example, with Status null and IsOnline true, the DAL
            /// returns rows of all statuses and only those whose DTO reports IsOnline true are
            /// kept.
            /// </summary>
            private List<UnattendedAgentDTO> LoadAgentsFromDb()
            {
                var output = new List<UnattendedAgentDTO>();

                var dataAccess = Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<RoleCentralServer.DataAccessLayer.IUnattendedAgentDAL, RoleCentralServer.DataAccessLayer.UnattendedAgentDAL>();

                // A null status is passed to the DAL as null; otherwise the enum is passed as its
                // underlying integer.
                dataAccess.GetAllByStatus(criteria.Status == null ? (int?)null : (int)criteria.Status,
                    reader =>
                    {
                        var agent = new UnattendedAgentDTO(reader);
                        if (criteria.IsOnline == null) // we don't discriminate
                            output.Add(agent);
                        else if (criteria.IsOnline == agent.IsOnline)
                            output.Add(agent);
                    });

                return output;
            }

            /// <summary>
            /// Encodes the loaded list with protobuf-net into an in-memory buffer, so the result
            /// travels back to the caller as a byte array.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                Log.DebugFormat(
                    "Executing GetUnattendedAgentsAsDTOCommand(IsOnline: [{0}], Status:[{1}])", criteria.IsOnline, criteria.Status);
                try
                {
                    List<UnattendedAgentDTO> agents = LoadAgentsFromDb();
                    var stream = new MemoryStream();
                    Serializer.Serialize(stream, agents);
                    data = stream.ToArray();
                }
                catch (Exception e)
                {
                    // The error is written to the debug log and to the event log under the
                    // agents-list error ID. The exception is then passed through
                    // Common.Database.TransformException and rethrown inside an
                    // ApplicationException whose message is the short reason.
                    string reason = string.Format("Error in command GetUnattendedAgentsAsDTOCommand(IsOnline: [{0}], Status:[{1}]) ", criteria.IsOnline, criteria.Status);
                    string description = reason + " Exception: " + e.Message;
                    if (e.InnerException != null)
                        description += " Inner Exception: " + e.InnerException;

                    Log.Error(description);
                    Common.EventLogger.EventLogger.Instance
                        .LogWarning(description, Common.EventLogger.EventLogger.EventId.ERROR_FETCHING_AGENTS_LIST);

                    e = Common.Database.TransformException(e);
                    throw new ApplicationException(reason, e);
                }
            }
        }

        [Serializable]
        private sealed class GetUnattendedAgentsMarkedAsDeletedAsDTOCommand
            : SecuredCommandBase<GetUnattendedAgentsMarkedAsDeletedAsDTOCommand>
        {
            /// <summary>
            /// Protobuf bytes for every agent marked as deleted, set by DataPortal_Execute.
            /// </summary>
            private byte[] data;

            private GetUnattendedAgentsMarkedAsDeletedAsDTOCommand() { }

            public static byte[] GetUnattendedAgentsMarkedAsDeletedAsDTO()
            {
                var command = DataPortal.Execute(new GetUnattendedAgentsMarkedAsDeletedAsDTOCommand());
                return command.data;
            }

            private List<UnattendedAgentDTO> LoadAgentsFromDb()
            {
                var output = new List<UnattendedAgentDTO>();

                var dataAccess = Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<RoleCentralServer.DataAccessLayer.IUnattendedAgentDAL, RoleCentralServer.DataAccessLayer.UnattendedAgentDAL>();

                dataAccess.GetAllMarkedAsDeleted(r =>
                {
                    var agent = new UnattendedAgentDTO(r);
                    output.Add(agent);
                });

                return output;
            }

            /// <summary>
            /// Uses the same encoding path as the status command, but an exception here is logged
            /// and not rethrown.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                Log.Debug(
                    "Executing GetUnattendedAgentsMarkedAsDeletedAsDTOCommand.");
                try
                {
                    List<UnattendedAgentDTO> agents = LoadAgentsFromDb();
                    var stream = new MemoryStream();
                    Serializer.Serialize(stream, agents);
                    data = stream.ToArray();
                }
                catch (Exception e)
                {
                    Log.Error("Error occured during execution of GetUnattendedAgentsMarkedAsDeletedAsDTOCommand.", e);
                }
            }
        }

        /// <summary>
        /// Gets the UnattendedAgents matching the filter from the database.
        /// </summary>
        public static List<UnattendedAgentDTO> GetUnattendedAgentsByFilterAsDto(bool? isOnline = null, UnattendedAgent.AgentStatus? status = null)
        {
            Log.DebugFormat("Central Server: GetUnattendedAgentsByFilterAsDTO()");

            // Both parameters default to null, so calling this with no arguments requests every
            // agent regardless of status or online state.
            var data =
                GetUnattendedAgentsAsDTOCommand.GetUnattendedAgentsAsDTO(
                    new UnattendedAgent.SearchCriteria(isOnline, status));

            //Protobuf
            var ms = new MemoryStream(data);
            // The bytes are read back with the same protobuf-net list type used to write them in
            // the command, so the two types must stay in step.
            List<UnattendedAgentDTO> outputList = Serializer.Deserialize<List<UnattendedAgentDTO>>(ms);

            return outputList;
        }

        /// <summary>
        /// Gets all UnattendedAgents marked as deleted from the database.
        /// </summary>
        public static List<UnattendedAgentDTO> GetUnattendedAgentsMarkedAsDeletedAsDTO()
        {
            Log.DebugFormat("Central Server: GetUnattendedAgentsMarkedAsDeletedAsDTO()");

            // Same byte round trip as the filter method, with no filter to pass.
            var data =
                GetUnattendedAgentsMarkedAsDeletedAsDTOCommand.GetUnattendedAgentsMarkedAsDeletedAsDTO();
            
            //Protobuf
            var ms = new MemoryStream(data);
            List<UnattendedAgentDTO> outputList = Serializer.Deserialize<List<UnattendedAgentDTO>>(ms);
            
            return outputList;
        }


        [Serializable]
        private sealed class CountUnattendedAgentsCommand
            : SecuredCommandBase<CountUnattendedAgentsCommand>
        {
            /// <summary>
            /// Holds the count returned by the DAL; the static method reads it from the command
            /// instance returned by the data portal.
            /// </summary>
            private int count;
            private readonly UnattendedAgent.AgentStatus? status;

            public static int CountUnattendedAgentsByStatus(UnattendedAgent.AgentStatus? status)
            {
                CountUnattendedAgentsCommand command = DataPortal.Execute(new CountUnattendedAgentsCommand(status));
                return command.count;
            }

            private CountUnattendedAgentsCommand(UnattendedAgent.AgentStatus? status)
            {
                this.status = status;
            }

            protected override void DataPortal_Execute()
            {
                Log.DebugFormat(
                    "Executing CountUnattendedAgentsCommand(Status:[{0}])", status);
                try
                {
                    RoleCentralServer.DataAccessLayer.IUnattendedAgentDAL dataAccess = Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<RoleCentralServer.DataAccessLayer.IUnattendedAgentDAL, RoleCentralServer.DataAccessLayer.UnattendedAgentDAL>();
                    // Counting is done entirely by the DAL; a null status is passed through as
                    // null.
                    count = dataAccess.CountAllByStatus(status == null ? (int?)null : (int)status);
                }
                catch (Exception e)
                {
                    // Uses the same logging, exception translation and wrapping as the DTO fetch
                    // command.
                    string reason = string.Format("Error in command CountUnattendedAgentsCommand(Status:[{0}]) ", status);
                    string description = reason + " Exception: " + e.Message;
                    if (e.InnerException != null)
                        description += " Inner Exception: " + e.InnerException;

                    Log.Error(description);
                    Common.EventLogger.EventLogger.Instance.LogWarning(description, Common.EventLogger.EventLogger.EventId.ERROR_FETCHING_AGENTS_LIST);

                    e = Common.Database.TransformException(e);
                    throw new ApplicationException(reason, e);
                }
            }
        }

        /// <summary>
        /// Public entry point that keeps the count command private.
        /// </summary>
        public static int CountUnattendedAgentsByStatus(UnattendedAgent.AgentStatus? status)
        {
            return CountUnattendedAgentsCommand.CountUnattendedAgentsByStatus(status);
        }


        [Serializable]
        private sealed class ApproveAllCommand
            : SecuredCommandBase<ApproveAllCommand>
        {
            /// <summary>
            /// Number of agents approved in this run; it starts at 0 and goes up by one after each
            /// approval.
            /// </summary>
            private int result;

            private ApproveAllCommand()
            {
                result = 0;
            }

            public static int ApproveAll()
            {
                ApproveAllCommand command = DataPortal.Execute(new ApproveAllCommand());
                return command.result;
            }

            protected override void DataPortal_Execute()
            {
                Log.Debug(
                    "Executing ApproveAllCommand.");
                try
                {
                    // Pending agents of any online state, loaded once before the loop starts.
                    var agents = GetUnattendedAgentsByFilter(null, UnattendedAgent.AgentStatus.Pending);
                    foreach (var agent in agents)
                    {
                        // The setting is read again on each pass, so turning auto-approval off
                        // mid-run stops further approvals. The loop continues only while the
                        // stored value equals true.ToString(), which is "True". For example, with
                        // five pending agents and the setting switched off after the second
                        // approval, result ends at 2.
                        var setting = Setting.GetSetting(Common.CommonConstants.CentralServer_RemoteAgentAutoApproval);
                        if (setting.Value != true.ToString())  // user just turned off, stop the loop
                        {
                            break;
                        }
                        UnattendedAgent.ApproveAgent(agent.ID);
                        result++;
                    }
                }
                catch (Exception e)
                {
                    // An exception ends the loop early; it is logged, and result keeps the number
                    // approved up to that point.
                    Log.Error("Error occured during execution of ApproveAllCommand.", e);
                }
            }
        }

        /// <summary>
        /// Approves all agents that are pending approval.
        /// </summary>
        public static Observables.ObservationTicket<int> ApproveAll()
        {
            // Returns the ticket from ObservationManager.Invoke, with the command's static
            // ApproveAll as the work; its int is the number of agents approved.
            return Observables.ObservationManager.Invoke<ApproveAllCommand, int>(() => ApproveAllCommand.ApproveAll());
        }

        #region Data Access

        /// <summary>
        /// Reached through DataPortal.Fetch with a Criteria. It applies the same status and online
        /// filtering as the DTO command, but builds UnattendedAgent business objects and adds them
        /// to this list.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            Log.DebugFormat("Fetching list of sync groups for UnattendedAgent IsOnline {0}, Status {1} from the Central Server.", criteria.IsOnline, criteria.Status);
            try
            {
                // The list has to be writable for Add to work. The finally block makes it
                // read-only again even if the DAL throws, and that exception then propagates to
                // the caller.
                IsReadOnly = false;

                RoleCentralServer.DataAccessLayer.IUnattendedAgentDAL dataAccess =
                    Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<RoleCentralServer.DataAccessLayer.IUnattendedAgentDAL, RoleCentralServer.DataAccessLayer.UnattendedAgentDAL>();

                dataAccess.GetAllByStatus(criteria.Status == null ? (int?)null : (int)criteria.Status,
                    reader =>
                    {
                        var agent = new UnattendedAgent(reader);
                        if (criteria.IsOnline == null) // we don't discriminate
                            Add(agent);
                        else if (criteria.IsOnline == agent.IsOnline)
                            Add(agent);
                    });
            }
            finally
            {
                IsReadOnly = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Wraps the DTO list for XML, with a root element named UnattendedAgentList and one
    /// UnattendedAgent element for each DTO.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "UnattendedAgentList")]
    public class UnattendedAgentListDto
    {

        [XmlArrayItem("UnattendedAgent")]
        public List<UnattendedAgentDTO> UnattendedAgents { get; set; }
    }
}
