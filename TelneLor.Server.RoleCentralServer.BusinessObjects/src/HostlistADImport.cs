/*
 * Imports computer accounts from directory groups into one host folder as new host entries. Both
 * static entry points take LDAP connection details, the groups and the destination folder id, and
 * run the private command through the data portal; the observable one runs it inside an
 * observation ticket. The command loads the folder and the host names it already holds, connects,
 * reads each group's computers, adds every unseen name as an MRC host entry and saves the folder
 * once at the end. Exceptions raised during the import are caught and mapped onto
 * ImportResult.State, and the result also lists the ids of the entries created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.BusinessObjects.Observables;
using TelneLor.Server.Common;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using Csla;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists;
using TelneLor.Server.RoleCentralServer.Common;
using Newtonsoft.Json;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable]
    public class HostlistADImport : BusinessBase<HostlistADImport>
    {
        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();

        public HostlistADImport()
        {
        }

        /// <summary>
        /// Runs the import synchronously and returns its result. A null group list is rejected
        /// here, before any directory or database work starts.
        /// </summary>
        public static ImportResult ImportHostlistsFrom(LdapConnectionInfo connectionInfo, ICollection<IDirectoryGroup> groupList, Guid destinationFolderID)
        {
            if (groupList == null)
                throw new ArgumentNullException("groupList");

            return ImportHostlistsFromCommand.ImportHostlistsFrom(connectionInfo, groupList, destinationFolderID);
        }

        /// <summary>
        /// Wraps the same import in ObservationManager.Invoke and hands back the ticket rather than
        /// the result. The command only reports per-group progress and checks for cancellation when
        /// it finds a current observation ticket id.
        /// </summary>
        public static ObservationTicket<ImportResult> ObservableImportHostlistsFrom(LdapConnectionInfo connectionInfo, ICollection<IDirectoryGroup> groupList, Guid destinationFolderID)
        {
            if (groupList == null)
                throw new ArgumentNullException("groupList");

            return ObservationManager.Invoke<ImportHostlistsFromCommand,ImportResult>(() => ImportHostlistsFromCommand.ImportHostlistsFrom(connectionInfo, groupList, destinationFolderID));
        }

        [Serializable]
        public class ImportResult
        {
            public List<Guid> ImportedHostlists { get; set; }
            public ResponseState State { get; set; }

            /// <summary>
            /// ImportedHostlists starts as an empty list, so a failed or empty import still returns
            /// a non-null list. It collects the HostId of each host entry created.
            /// </summary>
            public ImportResult()
            {
                this.ImportedHostlists = new List<Guid>();
            }
        }

        /// <summary>
        /// InvalidCredentials covers both invalid credentials and insufficient access. The other
        /// error states come from the directory error name or from any other exception.
        /// </summary>
        public enum ResponseState
        {
           OK,
           InvalidCredentials,
           ServerUnavailable,
           InternalError
        }

        #region Command method

        [Serializable]
        private sealed class ImportHostlistsFromCommand : SecuredCommandBase<ImportHostlistsFromCommand>
        {
            LdapConnectionInfo connectionInfo;
            ICollection<IDirectoryGroup> groupList;
            Guid destinationFolderID;

            ImportResult importResult;
            /// <summary>
            /// Holds the host names already in the destination folder plus those added during this
            /// run. A computer found in several groups, or already present, is therefore added only
            /// once. Keys use the default case-sensitive comparer, so WS01 and ws01 count as
            /// different hosts.
            /// </summary>
            IDictionary<string, HostEntry> hostEntries;
            HostList selectedFolder;

            private ImportHostlistsFromCommand(LdapConnectionInfo connectionInfo, ICollection<IDirectoryGroup> groupList, Guid destinationFolderID)
            {
                this.groupList = groupList;
                this.connectionInfo = connectionInfo;
                this.destinationFolderID = destinationFolderID;

                this.importResult = new ImportResult();
                // State stays OK unless a catch block in DataPortal_Execute or ProcessGroup
                // overwrites it.
                this.importResult.State = ResponseState.OK;
            }
            public static ImportResult ImportHostlistsFrom(LdapConnectionInfo connectionInfo, ICollection<IDirectoryGroup> groupList, Guid destinationFolderID)
            {
                // DataPortal.Execute returns the executed command, and its importResult is read
                // back from that returned instance.
                var command = DataPortal.Execute(new ImportHostlistsFromCommand(connectionInfo, groupList, destinationFolderID));
                return command.importResult;
            }

            protected override void DataPortal_Execute()
            {
                log.Debug("Executing ImportHostListsFrom command.");

				Guid? ticketId = ObservationManager.GetCurrentObservationTicketID();
				// The progress total is the number of groups. CurrentIteration advances once per
				// group, before that group is processed.
				ObservationStatus status = new ObservationStatus(this.groupList.Count);
                
                // Obtain global list
                this.hostEntries = new Dictionary<string, HostEntry>();

                try
                {
                    selectedFolder = HostList.GetFolder(this.destinationFolderID);

                    using (ILDAPProvider provider = new LDAPProvider(this.connectionInfo.ToILDAPSource()))
                    {
                        provider.Connect();

                        // Seeds the name map from a separate fetch of the folder's host entries. A
                        // name that occurs twice there makes Dictionary.Add throw; the general
                        // catch turns that into InternalError, and the folder is not saved.
                        foreach ( var host in HostEntryList.GetHostEntryList(destinationFolderID))
                        {
                              hostEntries.Add(host.HostName, host);
                        }
                        
                        log.DebugFormat("Global hostlist already contains {0} hosts.", hostEntries.Count);

                        foreach (var group in this.groupList)
                        {
                            if(ticketId.HasValue)
                            {
                                status.CurrentIteration++;
                                ObservationManager.UpdateObservationStatus(ticketId.Value, status);
                                
                                // On a cancel request the loop stops before the current group is
                                // processed, but the folder is still saved afterwards, so hosts
                                // from earlier groups are kept. Example: with three groups and a
                                // cancel seen on the second pass, status shows iteration 2 and
                                // only the first group's hosts are saved.
                                if (ObservationManager.IsCancelRequested(ticketId.Value))
                                {
                                    ObservationManager.CancelSatisfied(ticketId.Value);
                                    break;    
                                }
                            }

                            this.ProcessGroup(provider, group);
                        }
                        
                        provider.Disconnect();
                    }

                    // Save hostlists
                    selectedFolder.Save();
                }
                catch (LDAPException ex)
                {
                    // Directory errors are classified by their symbolic name, not by numeric code,
                    // and any name other than the three listed becomes InternalError. An exception
                    // reaching this level skips the save, so nothing from this run is stored.
                    var ldapErrorData = ex.LDAPErrorCode;

                    log.Error(String.Format("LDAPException occured during executing ImportUsersFrom. ExceptionCode: {0} -> {1}, Description: {2}.",
                                ldapErrorData.ErrorCode, ldapErrorData.Name, ldapErrorData.Description), ex);

                    switch (ldapErrorData.Name)
                    {
                        case "LDAP_INVALID_CREDENTIALS":
                        case "LDAP_INSUFFICIENT_ACCESS":
                            importResult.State = ResponseState.InvalidCredentials;
                            break;
                        case "LDAP_SERVER_DOWN":
                            importResult.State = ResponseState.ServerUnavailable;
                            break;
                        default:
                            importResult.State = ResponseState.InternalError;
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    log.Error("Exception occured during executing ImportUsersFrom.", ex);
                    importResult.State = ResponseState.InternalError;
                }
            }

            /// <summary>
            /// Errors are caught per group. A failing group sets State and ends only that group's
            /// processing; the loop continues with the next group and the folder is still saved.
            /// State is never reset, so a later successful group leaves the earlier error in place.
            /// </summary>
            private void ProcessGroup(ILDAPProvider provider, IDirectoryGroup group)
            {
                try
                {
                    log.DebugFormat("Getting hosts of group Name: '{0}', DN: '{1}'.", group.Name, group.DistinguishedName);
                    var hosts = provider.GetComputersOf(DirectoryIdentifier.DistinguishedName, group.DistinguishedName, true).ToList();
                    log.DebugFormat("Total founded hosts: '{0}'.", hosts.Count);

                    foreach (IDirectoryComputer host in hosts)
                    {
                        string CollectedHostName = host.Name;
                        // A trailing dollar sign is dropped, for example WS01$ becomes WS01. The
                        // stripped name is what gets compared and stored.
                        if (CollectedHostName.EndsWith("$", StringComparison.InvariantCulture))
                        {
                            CollectedHostName = CollectedHostName.Remove(CollectedHostName.Length-1); 
                        }
                        
                        if (!hostEntries.ContainsKey(CollectedHostName))
                        {
                            log.InfoFormat("Processing host with Name: '{0}', DN: '{1}'.", CollectedHostName, host.DistinguishedName);
                            // The same name fills the host name, display name and IP address
                            // fields. If this Add throws, the outer catch ends the current group.
                            var hostEntry = this.selectedFolder.Hosts.Add(
                                                        CollectedHostName,   //the host name
                                                        CollectedHostName,   //the display name
                                                        CollectedHostName,   //the IP address
                                                        HostEntry.HostProtocolType.MRC); //protocol, never the CSD. 

                            try
                            {
                                // The entry is already in the folder's Hosts list at this point,
                                // so it is saved with the folder even if recording it here fails.
                                this.hostEntries.Add(hostEntry.HostName, hostEntry);
                                importResult.ImportedHostlists.Add(hostEntry.HostId);
                                continue;
                            }
                            catch (Exception hostEntryErexception)
                            {
                                log.Warn("Unable to save HostEntry from AD for host: " + hostEntry.HostName, hostEntryErexception);
                            }
                            
                            
                            
                        }
                        else
                        {
                            log.VerboseFormat("Host with Name: '{0}' has already been imported. Skipping.", CollectedHostName);
                        }
                    }
                }
                catch (LDAPException ex)
                {
                    var ldapErrorData = ex.LDAPErrorCode;

                    log.Error(String.Format("LDAPException occured during executing ImportUsersFrom. ExceptionCode: {0} -> {1}, Description: {2}.",
                                ldapErrorData.ErrorCode, ldapErrorData.Name, ldapErrorData.Description), ex);

                    switch (ldapErrorData.Name)
                    {
                        case "LDAP_INVALID_CREDENTIALS":
                        case "LDAP_INSUFFICIENT_ACCESS":
                            importResult.State = ResponseState.InvalidCredentials;
                            break;
                        case "LDAP_SERVER_DOWN":
                            importResult.State = ResponseState.ServerUnavailable;
                            break;
                        default:
                            importResult.State = ResponseState.InternalError;
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    log.Error("Exception occured during executing ImportUsersFrom.", ex);
                    importResult.State = ResponseState.InternalError;
                }
            }
        }

        #endregion
    }
}
