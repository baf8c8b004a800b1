/*
 * Imports directory users into the licensed-user store, group by group, giving each user the
 * licence type paired with its group. The public ImportUsersFrom overloads check the group list
 * and hand a private command to ObservationManager.Invoke. The command runs through the CSLA data
 * portal, where DataPortal_Execute opens one LDAP provider, loads every existing licensed user and
 * the free seat counts, then walks the groups, posting progress and checking for cancellation
 * between groups. ProcessGroupLicensePair creates each new user through ImportUser, which saves it
 * enabled while seats remain and falls back to disabled when the licence rejects it. Counts and
 * the final response state come back in an ImportResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using Csla;
using Csla.Data;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.BusinessObjects.Observables;
using TelneLor.Server.LDAP;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// Holds the import entry points and the types passed in and out of them; the import work
    /// itself happens in the nested ImportUsersFromCommand.
    /// </summary>
    [Serializable()]
    public class LicensedUserImport : BusinessBase<LicensedUserImport>
    {
        #region Business Methods
        #region Members

        // holds operation client side logger instance
        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();

        #endregion
        #region Public Members

        /// <summary>
        /// Importing user data.
        /// </summary>
        /// <param name="connectionInfo">Connection info for Ldap</param>
        /// <param name="groupList">List of groups for which user will be imported</param>
        /// <param name="defaultPassword">Default password that will be set for all users</param>        
        /// <returns>Observer instance </returns>
        public static ObservationTicket<LicensedUserImport.ImportResult> ImportUsersFrom(LdapConnectionInfo connectionInfo, ICollection<LicensedUserImport.GroupLicencePair> groupList, string defaultPassword)
        {
            // The null check runs on the caller's side, so a missing list fails at once instead of
            // showing up as a result state. connectionInfo is not checked here; if it is null,
            // building the provider in DataPortal_Execute throws and the run ends with
            // InternalError.
            if (groupList == null)
                throw new ArgumentNullException("groupList");
            
            // The lambda defers the data-portal call so ObservationManager.Invoke can run it under
            // the ticket it returns; DataPortal_Execute reads that ticket's ID to post progress
            // and check for cancellation.
            return ObservationManager.Invoke<ImportUsersFromCommand, ImportResult>
                (() => ImportUsersFromCommand.ImportUsersFrom(connectionInfo, groupList, defaultPassword));
        }

        #endregion
        #endregion

        #region Data Access
        /// <summary>
        /// Same as the connection-info overload, but the command uses this provider instead of
        /// building one. The provider is still disposed by the using block in DataPortal_Execute,
        /// so the caller should not reuse it afterwards.
        /// </summary>
        public static ObservationTicket<LicensedUserImport.ImportResult> ImportUsersFrom(ILDAPProvider ldapProvider, ICollection<LicensedUserImport.GroupLicencePair> groupList, string defaultPassword)
        {
            if (groupList == null)
                throw new ArgumentNullException("groupList");

            return ObservationManager.Invoke<ImportUsersFromCommand, ImportResult>
                (() => ImportUsersFromCommand.ImportUsersFrom(ldapProvider, groupList, defaultPassword));
        }

        #endregion

        #region Nested Types
        /// <summary>
        /// Class used to pair serializable IDirectoryGroup with correct licence type.
        /// </summary>
        [Serializable]
        public class GroupLicencePair
        {
            /// <summary>
            /// LDAP group.
            /// </summary>
            public IDirectoryGroup Group { get; set; }
            /// <summary>
            /// Licence type.
            /// </summary>
            public LicensedUser.UserLicenseType LicenceType { get; set; }
            /// <summary>
            /// Creates new instance of <see cref="GroupLicencePair"/>.
            /// </summary>
            /// <param name="group">Group</param>
            /// <param name="licence">Licence</param>
            public GroupLicencePair(IDirectoryGroup group, LicensedUser.UserLicenseType licence)
            {
                Group = group;
                LicenceType = licence;
            }
        }

        /// <summary>
        /// FoundedUsers counts distinct login names seen in the directory across all groups;
        /// ImportedUsers counts users the command created, whether saved enabled or disabled. State
        /// holds the value set by the last failure, or OK if nothing failed.
        /// </summary>
        [Serializable]
        public class ImportResult
        {
            /// <summary>
            /// Gets or sets number of users fount in LDAP.
            /// </summary>
            public int FoundedUsers { get; set; }
            /// <summary>
            /// Gets or sets number of newly imported users.
            /// </summary>
            public int ImportedUsers { get; set; }
            /// <summary>
            /// Gets or sets response state.
            /// </summary>
            public ResponseState State { get; set; }
            /// <summary>
            /// Creates new <see cref="ImportResult"/> instance.
            /// </summary>
            public ImportResult()
            {
                // State is left at its default, which is OK because OK is the first member of
                // ResponseState.
                FoundedUsers = 0;
                ImportedUsers = 0;
            }
        }

        /// <summary>
        /// Carries the inputs to the data portal and the result back. The factory methods read
        /// m_importResult from the instance the portal returns, not from the one they built.
        /// </summary>
        [Serializable]
        private sealed class ImportUsersFromCommand : SecuredCommandBase<ImportUsersFromCommand>
        {
            #region Members
            /// <summary>
            /// Only one of m_connectionInfo and m_ldapProvider is set, depending on the constructor
            /// used; DataPortal_Execute uses the provider if present and otherwise builds one from
            /// the connection info.
            /// </summary>
            private LdapConnectionInfo m_connectionInfo;
            private ICollection<GroupLicencePair> m_groupList;
            private string m_defaultPassword;
            private LicensedUserImport.ImportResult m_importResult;
            private ILDAPProvider m_ldapProvider;
            #endregion

            #region Properties
            /// <summary>
            /// Login names seen in the directory during this run, across all groups, so a user who
            /// belongs to several groups adds one to FoundedUsers. Example: groups {u1, u2} and
            /// {u2, u3} give FoundedUsers = 3.
            /// </summary>
            private HashSet<string> m_foundedUsers = new HashSet<string>();
            #endregion

            #region Serverside Constructors
            private ImportUsersFromCommand(LdapConnectionInfo connectionInfo, ICollection<GroupLicencePair> groupList, string defaultPassword)
            {
                m_defaultPassword = defaultPassword;
                m_groupList = groupList;
                m_connectionInfo = connectionInfo;
                // State starts as OK and is only overwritten by the catch blocks, so a run in
                // which nothing fails reports OK.
                m_importResult = new ImportResult
                {
                    State = ResponseState.OK
                };
            }

            private ImportUsersFromCommand(ILDAPProvider ldapProvider, ICollection<GroupLicencePair> groupList, string defaultPassword)
            {
                m_defaultPassword = defaultPassword;
                m_groupList = groupList;
                m_ldapProvider = ldapProvider;
                m_importResult = new ImportResult
                {
                    State = ResponseState.OK
                };
            }
            #endregion

            #region Factory Methods
            /// <summary>
            /// DataPortal.Execute runs DataPortal_Execute and returns a command instance, which may
            /// be a copy when the portal runs remotely; that is why the result is taken from the
            /// returned instance.
            /// </summary>
            public static ImportResult ImportUsersFrom(ILDAPProvider ldapProvider, ICollection<GroupLicencePair> groupList, string defaultPassword)
            {
                // execute stuff on server, it will post updates of current executing status
                ImportUsersFromCommand returnValue = DataPortal.Execute<ImportUsersFromCommand>(new ImportUsersFromCommand(ldapProvider, groupList, defaultPassword));

                return returnValue.m_importResult;
            }
            public static ImportResult ImportUsersFrom(LdapConnectionInfo connectionInfo, ICollection<GroupLicencePair> groupList, string defaultPassword)
            {
                // execute stuff on server, it will post updates of current executing status
                ImportUsersFromCommand returnValue = DataPortal.Execute<ImportUsersFromCommand>(new ImportUsersFromCommand(connectionInfo, groupList, defaultPassword));

                return returnValue.m_importResult;
            }
            #endregion

            #region Server
            protected override void DataPortal_Execute()
            {
                // Progress and cancel checks below are reported against the caller's ticket.
                // ObservationStatus is sized to the group count, so progress advances one step per
                // group, not per user.
                Guid scOtid = ObservationManager.GetCurrentObservationTicketID();
                ObservationStatus status = new ObservationStatus(this.m_groupList.Count);

                log.Debug("Executing ImportUsersFrom command.");

                try
                {
                    // The ?? picks the injected provider when the ILDAPProvider overload was used
                    // and otherwise builds one from the connection info. Either way the using
                    // block disposes it, including when an exception leaves early and Disconnect
                    // is skipped.
                    using (ILDAPProvider provider = m_ldapProvider ?? new LDAPProvider(m_connectionInfo.ToILDAPSource()))
                    {
                        provider.Connect();
                        // Users in every state are loaded, including those marked deleted, so a
                        // login name already stored in any state is skipped rather than imported
                        // again.
                        m_currentUsers = LicensedUserList.GetLicensedUsers(LicensedUserList.SearchCriteriaEnum.All);
                        // Tracks the names created in this run so that a user listed under a
                        // second group is not created twice.
                        m_importedUsers = new HashSet<string>();

                        var license = License.GetLicense();
                        // Free seats are read once here and then decremented locally as users are
                        // saved enabled, so the licence is not re-read for each user.
                        m_freeSeats = new Dictionary<LicensedUser.UserLicenseType, int>();
                        
                        // Only these two licence types get a seat entry.
                        LicensedUser.UserLicenseType mrc = LicensedUser.UserLicenseType.DRS;
                        LicensedUser.UserLicenseType rcc = LicensedUser.UserLicenseType.MRC;

                        m_freeSeats.Add(mrc, (int)license.GetAvailableLicensesCount(mrc));
                        m_freeSeats.Add(rcc, (int)license.GetAvailableLicensesCount(rcc));

                        using (Database.UseSharedDBConnection)
                        {
                            foreach (GroupLicencePair pair in m_groupList)
                            {
                                // The counter is raised and published before the cancel check.
                                // Example with three groups: a cancel requested during group 2 is
                                // seen at the start of iteration 3, which publishes 3 and breaks
                                // without processing group 3.
                                status.CurrentIteration++;

                                ObservationManager.UpdateObservationStatus(scOtid, status);

                                if(ObservationManager.IsCancelRequested(scOtid)) 
                                {
                                    // The cancel is acknowledged before leaving the loop; the
                                    // provider is still disconnected after the loop.
                                    ObservationManager.CancelSatisfied(scOtid);
                                    break;
                                }

                                // Errors inside a group are caught in ProcessGroupLicensePair and
                                // recorded in the result state, so one failing group does not stop
                                // the others.
                                ProcessGroupLicensePair(provider, pair);
                            }
                        }

                        provider.Disconnect();
                    }
                }
                catch (LDAPException ex)
                {
                    // Group-level LDAP errors are caught in ProcessGroupLicensePair, so an LDAP
                    // error here comes from building the provider, Connect or Disconnect.
                    var errInfo = ex.LDAPErrorCode;

                    log.Error(string.Format("LDAPException occured during executing ImportUsersFrom. ExceptionCode: {0} -> {1}, Description: {2}.",
                    errInfo.ErrorCode, errInfo.Name, errInfo.Description), ex);

                    // Credential and permission errors both become InvalidCredentials, and any
                    // unlisted error name becomes InternalError; ProcessGroupLicensePair uses the
                    // same mapping.
                    switch (errInfo.Name)
                    {
                        case "LDAP_INVALID_CREDENTIALS":
                        case "LDAP_INSUFFICIENT_ACCESS":
                            m_importResult.State = ResponseState.InvalidCredentials;
                            break;
                        case "LDAP_SERVER_DOWN":
                            m_importResult.State = ResponseState.ServerUnavailable;
                            break;
                        default:
                            m_importResult.State = ResponseState.InternalError;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception occured during executing ImportUsersFrom.", ex);

                    // Any other failure, such as the licensed-user fetch or the licence lookup
                    // throwing, ends the import with InternalError.
                    m_importResult.State = ResponseState.InternalError;
                }
            }

            /// <summary>
            /// Saves newUser with the requested flag and returns true only when it was saved
            /// enabled. If an enabled save fails for a user-count licence reason, the user is saved
            /// again as disabled and false is returned, so the caller does not spend a seat. Any
            /// other failure, or any failure of a disabled save, returns false without a retry.
            /// </summary>
            private bool ImportUser(LicensedUser newUser, bool enabled)
            {
                try
                {
                    newUser.UserEnabled = enabled;
                    newUser.Save();
                }
                catch (DataPortalException ex)
                {
                    log.ErrorFormat(
                        "Exception caught during '{0}'. Exception type:{1}, Exception message:{2}, Exception stack trace: {3}.",
                        "ImportUser", ex.GetType(), ex.Message, ex.StackTrace
                        );

                    // The data portal wraps server exceptions, so the licence test walks the
                    // InnerException chain instead of testing ex alone.
                    if (IsUserCountLicenseException(ex, "ImportUser"))
                    {
                        if (!enabled)
                        {
                            return false;
                        }

                        // If this retry throws, the exception leaves ImportUser and reaches the
                        // per-user catch in ProcessGroupLicensePair, so that user is not counted
                        // as imported.
                        newUser.UserEnabled = false;
                        newUser.Save();

                        log.InfoFormat("User with LoginName [{0}], SID [{1}] added as disabled.", newUser.LoginName, newUser.SID);
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    log.ErrorFormat(
                        "Exception caught during '{0}'. Exception type:{1}, Exception message:{2}, Exception stack trace: {3}.",
                        "ImportUser", ex.GetType(), ex.Message, ex.StackTrace
                        );

                    // Same fallback for licence exceptions thrown without a data-portal wrapper;
                    // here only ex itself is tested, not its inner exceptions.
                    if (ex is TelneLor.Server.Common.Licensing.UsersCountExceededLicenseException || ex is TelneLor.Server.Common.Licensing.UsersCountFullLicenseException)
                    {
                        if (!enabled)
                        {
                            return false;
                        }

                        newUser.UserEnabled = false;
                        newUser.Save();
                        log.InfoFormat("User with LoginName [{0}], SID [{1}] added as disabled.", newUser.LoginName, newUser.SID);
                    }

                    return false;
                }

                // Reached only when the first save succeeded, so the result equals the flag that
                // was asked for.
                return enabled;
            }

            /// <summary>
            /// Returns true if ex or any exception in its InnerException chain is one of the two
            /// user-count licence exceptions, recursing until the chain ends in null. Each
            /// exception visited is logged before it is tested.
            /// </summary>
            private static bool IsUserCountLicenseException(Exception ex, string operation)
            {
                if (ex == null) { return false; }

                log.ErrorFormat(
                        "Exception caught during '{0}'. Exception type:{1}, Exception message:{2}, Exception stack trace: {3}.",
                        operation, ex.GetType(), ex.Message, ex.StackTrace
                        );

                if ((ex is TelneLor.Server.Common.Licensing.UsersCountExceededLicenseException) ||
                            (ex is TelneLor.Server.Common.Licensing.UsersCountFullLicenseException))
                {
                    return true;
                }

                return IsUserCountLicenseException(ex.InnerException, operation);
            }
            
            /// <summary>
            /// Creates a licensed user for each member of the pair's group who is neither already
            /// stored nor created earlier in this run, with the pair's licence type, the default
            /// password and a forced password change. A failure for one user is logged and the loop
            /// moves on; a failure reading the group sets the result state and abandons only this
            /// group.
            /// </summary>
            private void ProcessGroupLicensePair(ILDAPProvider provider, GroupLicencePair pair)
            {
                try
                {
                    log.DebugFormat("Getting users of group Name: '{0}', DN: '{1}'.", pair.Group.Name, pair.Group.DistinguishedName);
                    // ToList reads the directory results once, so Count can be logged before the
                    // loop.
                    ICollection<IDirectoryUser> users = provider.GetUsersOf(DirectoryIdentifier.DistinguishedName, pair.Group.DistinguishedName, true).ToList();
                    log.DebugFormat("Total founded users: '{0}'.", users.Count);
                    foreach (IDirectoryUser user in users)
                    {
                        string loginName = user.SAMAccountName;
                        log.InfoFormat("Processing user with LoginName: '{0}', DN: '{1}'.", loginName, user.DistinguishedName);

                        // Counted before the existence checks, so FoundedUsers includes users who
                        // end up skipped.
                        if (!m_foundedUsers.Contains(loginName))
                        {
                            m_foundedUsers.Add(loginName);
                            m_importResult.FoundedUsers++;
                        }

                        // Matching is by login name with case-sensitive string equality and scans
                        // the whole list for each user.
                        if (m_currentUsers.Any(x => x.LoginName == loginName))
                        {
                            log.VerboseFormat("User with LoginName: '{0}' is already present in the database. Skipping.", loginName);
                            continue;
                        }

                        if (m_importedUsers.Contains(loginName))
                        {
                            log.VerboseFormat("User with LoginName: '{0}' has already been imported. Skipping.", loginName);
                            continue;
                        }

                        try
                        {
                            // UserEnabled is set later by ImportUser, which saves the user either
                            // enabled or disabled.
                            LicensedUser newUser = LicensedUser.NewLicensedUser(user.SAMAccountName, user.DisplayName,
                                                                                m_defaultPassword, false, pair.LicenceType,
                                                                                user.Description, null, null);

                            newUser.RequiredPasswordChange = true;

                            // We are trying to add user as enabled only if we still have
                            // free licenses.
                            if (((int)pair.LicenceType != (int)LicensedUser.UserLicenseType.None) &&
                                m_freeSeats[pair.LicenceType] > 0)
                            {
                                // A seat is spent only when ImportUser confirms an enabled save.
                                // Example: with 2 free DRS seats and a DRS group of three new
                                // users, the first two are saved enabled and the count drops to 0,
                                // so the third takes the else branch and is saved disabled.
                                if (ImportUser(newUser, true))
                                {
                                    m_freeSeats[pair.LicenceType] -= 1;
                                }
                            }
                            else
                            {
                                // No more free licenses
                                ImportUser(newUser, false);
                            }

                            // Recorded once ImportUser returns, whatever it returned, so later
                            // groups skip this name. Only an exception escaping ImportUser
                            // bypasses this step.
                            m_importedUsers.Add(newUser.LoginName);
                            m_importResult.ImportedUsers++;
                        }
                        catch (Exception ex)
                        {
                            // Logged at Info level without changing State, so per-user failures
                            // leave the result OK.
                            log.Info(string.Format("Exception occured during import of user with loginName '{0}'.", loginName), ex);
                        }
                    }
                }
                catch (LDAPException ex)
                {
                    var errInfo = ex.LDAPErrorCode;
                    log.Error(string.Format("LDAPException occured during executing ImportUsersFrom. ExceptionCode: {0} -> {1}, Description: {2}.",
                               errInfo.ErrorCode, errInfo.Name, errInfo.Description), ex);
                    switch (errInfo.Name)
                    {
                        case "LDAP_INVALID_CREDENTIALS":
                        case "LDAP_INSUFFICIENT_ACCESS":
                            m_importResult.State = ResponseState.InvalidCredentials;
                            break;
                        case "LDAP_SERVER_DOWN":
                            m_importResult.State = ResponseState.ServerUnavailable;
                            break;
                        default:
                            m_importResult.State = ResponseState.InternalError;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception occured during executing ImportUsersFrom.", ex);
                    m_importResult.State = ResponseState.InternalError;
                }
            }

            /// <summary>
            /// Set at the start of each DataPortal_Execute run and read by ProcessGroupLicensePair;
            /// they are only meaningful during a run.
            /// </summary>
            private ICollection<LicensedUser> m_currentUsers;
            private HashSet<string> m_importedUsers;
            private IDictionary<LicensedUser.UserLicenseType, int> m_freeSeats;
            #endregion
        }
        #endregion

        #region Enums
        // We can't use DUCAResult, because its placed in module with 
        // any functionality that uses user tables, so in order to avoid circular references
        // we must have it here
        public enum ResponseState
        {
            OK,                 // if import succeed
            InvalidCredentials, // LDAP_INVALID_CREDENTIALS or LDAP_INSUFFICIENT_ACCESS
            ServerUnavailable,  // LDAP_SERVER_DOWN
            InternalError       // Internal exception.
        }
        #endregion
    }

}
