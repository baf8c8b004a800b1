/*
 * Imports computer accounts from Active Directory groups into a Central Server host folder,
 * skipping names the folder already holds. ImportComputersAD loads the folder's existing hosts,
 * gathers computers group by group, asks the caller to confirm the count, then adds and saves each
 * new host one at a time. Each server call runs through DoOperationWithReconnectionPolicy, which
 * blocks on AppServiceConnectionWatcher and retries after an EndpointNotFoundException. Callers
 * see progress as whole percentages and a final status with added versus found counts. Callback
 * exceptions are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.ServiceModel;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    internal class ImportGlobalHosts
    {
        /// <summary>
        /// Returns the HostIds of newly added hosts, or an empty list if there is no folder, no
        /// confirmation or a cancel during group search. Because cancel is a ref parameter, changes
        /// the caller makes to its variable during the run are seen here.
        /// </summary>
        public IEnumerable<Guid> ImportComputersAD(ImportGlobalHostsADParameter importParameter, ref bool cancel)
        {
            _log.InfoFormat("Importing HostEntries to the Central Server from AD: {0}", string.IsNullOrEmpty(importParameter.Server) ? Environment.MachineName : importParameter.Server);
            var result = new List<Guid>();
            int totalRows = 0;
            int counter = 0;
            double total = 0;
            var lastDisplayed = 0;

            // Keyed case-insensitively, so "PC01" and "pc01" are one host. It is seeded from the
            // folder and grows with each import, so a computer listed in two groups is added once.
            var hostEntries = new Dictionary<string, HostEntry>(StringComparer.CurrentCultureIgnoreCase);

            var destinationFolderId = importParameter.GetFolderFuncDelegate.Invoke();
            // Guid.Empty from the caller ends the import silently, with no status callback.
            if (destinationFolderId.Equals(Guid.Empty))
            {
                return result;
            }

            var connectionSuccessFlag = false;
            DoOperationWithReconnectionPolicy(() =>
            {
                foreach (var he in HostList.GetFolder(destinationFolderId).Hosts)
                {
                    hostEntries.Add(he.HostName, he);
                }
            }, importParameter.HandleConnectionExceptionDelegate, ref connectionSuccessFlag);
            
            using (var adBrowser = new ActiveDirectoryBrowser(importParameter.Server, importParameter.UserName, importParameter.UserPasswordDelegate))
            {
                var adComputerList = new List<ComputerPrincipal>();
                // Materialised once so the count can serve as the total for the group-search
                // progress phase.
                var groups = importParameter.Groups as IList<string> ?? importParameter.Groups.ToList();
                total = groups.Count;
                if (importParameter.ComputerSearchProgressRunDelegate != null) 
                    importParameter.ComputerSearchProgressRunDelegate.Invoke();
                foreach (var group in groups)
                {
                    // Cancelling during group search returns without calling the status delegate.
                    if (cancel)
                        return result;

                    var adGroup = adBrowser.GetGroup(group);
                    _log.InfoFormat("Getting computers from group Sid: {0}, Name: {1}", group, adGroup.SamAccountName);
                    adComputerList.AddRange(adBrowser.GetComputers(group));                   
                    UpdateProgress(importParameter.ComputerSearchProgressDelegate, ref counter, total, ref lastDisplayed, "Collecting HostEntries from AD progress: {0}");
                }
                // Counters are reset for the import phase. With 200 computers, the percentage
                // rises by one every second computer.
                counter = 0;
                totalRows = 0;
                lastDisplayed = 0;
                total = adComputerList.Count;
                if (importParameter.ConfirmationDelegate != null && !importParameter.ConfirmationDelegate.Invoke(adComputerList.Count))
                {
                    _log.Info("Confirmation of importing has been refused.");
                    return result;
                }

                HostList selectedFolder = null;
                connectionSuccessFlag = false;
                // This lambda re-reads the folder before each computer. The save lambda captures
                // the selectedFolder variable, so it saves whichever folder object was loaded
                // last.
                Action connectionOperation = () => { selectedFolder = HostList.GetFolder(destinationFolderId); };
                DoOperationWithReconnectionPolicy(connectionOperation, importParameter.HandleConnectionExceptionDelegate, ref connectionSuccessFlag);
                if (selectedFolder == null)
                {
                    _log.ErrorFormat("RoleCentralServer: Folder with ID [{0}] does not exist.", destinationFolderId);
                    TelneLor.Server.AdminConsole.Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_PN0_5);
                    return result;
                }

                Action saveHostListAction = null;
                foreach (var computer in adComputerList)
                {
                    if (cancel)
                        break;

                    // The flag must be reset before each call, because
                    // DoOperationWithReconnectionPolicy skips the operation entirely when the flag
                    // is already true.
                    connectionSuccessFlag = false;
                    DoOperationWithReconnectionPolicy(connectionOperation, importParameter.HandleConnectionExceptionDelegate, ref connectionSuccessFlag);

                    _log.DebugFormat("Importing Hosts: {0}", computer.SamAccountName);
                    try
                    {
                        var hostName = computer.SamAccountName;
                        // AD computer account names end in "$", so "PC01$" is stored as "PC01".
                        if (hostName.EndsWith("$", StringComparison.InvariantCulture))
                            hostName = hostName.Remove(hostName.Length - 1);
                        if (!hostEntries.ContainsKey(hostName))
                        {
                            var hostEntry = selectedFolder.Hosts.Add(hostName, computer.DisplayName, computer.Context.Name, HostEntry.HostProtocolType.MRC);
                            connectionSuccessFlag = false;
                            if(saveHostListAction == null)
                                saveHostListAction = () => { selectedFolder.Save(); };
                            DoOperationWithReconnectionPolicy(saveHostListAction, importParameter.HandleConnectionExceptionDelegate, ref connectionSuccessFlag);
                            hostEntries.Add(hostEntry.HostName, hostEntry);
                            totalRows += 1;
                            result.Add(hostEntry.HostId);
                        }
                        else
                        {
                            _log.InfoFormat("Host with name '{0}' is already present in the database.", hostName);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Warn(String.Format("Unable to import HostEntry from AD for host: {0}", computer.SamAccountName), ex);
                    }

                    // Progress counts every computer, including skipped and failed ones.
                    UpdateProgress(importParameter.ProgressBarDelegate, ref counter, total, ref lastDisplayed, "Importing HostEntry from AD progress: {0}");
                }
            }
            // Reports hosts actually added against computers found. This also runs after a cancel
            // inside the import loop.
            HandleStatus(totalRows, (int)total, importParameter.CalculateFinalStatusDelegate);
            _log.Info("Importing HostEntries into Central Server from AD is done");
            return result;
        }

        /// <summary>
        /// Fires only when the whole percentage changes. With a total of 3, the calls are 33, 66
        /// and 100. The counter advances only when a delegate is supplied.
        /// </summary>
        private void UpdateProgress(Action<int> computerSearchProgress, ref int counter, double total, ref int lastDisplayed, string message)
        {
            if (computerSearchProgress != null)
            {
                var percentage = (int)((double)(++counter) / total * 100);
                if (lastDisplayed != percentage)
                {
                    lastDisplayed = percentage;
                    _log.DebugFormat(message, lastDisplayed);
                    HandleProgress(lastDisplayed, computerSearchProgress);
                }
            }
        }

        /// <summary>
        /// Repeats the operation until it finishes without an EndpointNotFoundException. On that
        /// exception it resets the signaler, passes the exception to the handler, which must not be
        /// null, and blocks until the signaler is set before retrying. Any other exception
        /// propagates to the caller.
        /// </summary>
        private void DoOperationWithReconnectionPolicy(Action operation, Action<EndpointNotFoundException> connectionExceptionHandler, ref bool connectionSuccessFlag)
        {
            while (!connectionSuccessFlag)
            {
                try
                {
                    if (operation != null)
                        operation.Invoke();
                    connectionSuccessFlag = true;
                }
                catch (EndpointNotFoundException enf)
                {
                    AppServiceConnectionWatcher.Instance.ConnectionSignaler.Reset();
                    connectionExceptionHandler.Invoke(enf);
                    AppServiceConnectionWatcher.Instance.ConnectionSignaler.WaitOne();
                }
            }
        }

        /// <summary>
        /// Exceptions from the caller's progress callback are logged and swallowed, so they cannot
        /// abort the import.
        /// </summary>
        private void HandleProgress(int percentage, Action<int> progress)
        {
            try
            {
                if (progress != null)
                {
                    progress.Invoke(percentage);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during handling progres delegate method", ex);
            }
        }

        /// <summary>
        /// As with progress, exceptions from the status callback are logged and do not propagate.
        /// </summary>
        private void HandleStatus(int successfulExported, int total, Action<int, int> status)
        {
            try
            {
                if (status != null)
                {
                    status.Invoke(successfulExported, total);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during handling status delegate method", ex);
            }
        }

        static readonly ISWLogger _log = new SWLogger();
    }
}
