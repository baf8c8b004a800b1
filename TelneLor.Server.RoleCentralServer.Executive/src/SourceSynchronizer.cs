/*
 * Copies the users of a directory source into the licensed-user store, rationing license seats by
 * license type. SynchronizeSource drives each run: it reads the members of every group linked to
 * the source over LDAP and matches them to stored users by SID. It sorts them into add, update and
 * delete sets, disconnects, and then applies deletions, updates and additions in that order. A
 * per-run cancellation wrapper is kept in a shared concurrent dictionary keyed by source ID, so
 * StopSynchronization can cancel a run and wait for it. Every loop checks for cancellation between
 * items, and the final finally block always records the status, closes the XML sync log and
 * signals completion. Failures for a single user are written to both loggers and do not stop the
 * run.
 */
using TelneLor.Server;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.Strings;
using LDAPException = TelneLor.Server.LDAP.LDAPException;
using LDAPExceptionInfo = TelneLor.Server.LDAP.LDAPExceptionInfo;
using ILDAPProvider = TelneLor.Server.LDAP.ILDAPProvider;
using Csla;
using System.Collections.Concurrent;

namespace TelneLor.Server.RoleCentralServer.Executive
{
  /// <summary>
  /// The only state that outlives a run is the cancellation registry; everything else lives in
  /// SynchronizeSource's locals and is passed down as parameters.
  /// </summary>
  public static class SourceSynchronizer
  {
    #region Constants

    /// <summary>
    /// This is the diagnostic logger shared by all runs. It is separate from the per-run
    /// XmlSyncLogger, whose error and warning counts decide a run's final status.
    /// </summary>
    private static readonly ISWLogger _logger = new SWLogger();

    #endregion

    #region Fields

    #region Private Static Fields

    /// <summary>
    /// Entries are added when SynchronizeSource starts and removed in its last finally block, so
    /// StopSynchronization can only find runs that are still in progress.
    /// </summary>
    private static ConcurrentDictionary<Guid, SyncCancellationSource> _cancellationTokenSources;

    #endregion

    #endregion

    #region Constructors and Destructors

    static SourceSynchronizer()
    {
      _cancellationTokenSources = new ConcurrentDictionary<Guid, SyncCancellationSource>();
    }

    /// <summary>
    /// Builds LDAP connection details from the source record and the password stored for its ID. On
    /// any failure it writes to both loggers with the ADConnectionInfo code and rethrows.
    /// SynchronizeSource's outer catch then logs a second error, so the run ends with status Error.
    /// </summary>
    private static LdapConnectionInfo GetLdapConnectionInfo(SyncSource source, XmlSyncLogger logger)
    {
      LdapConnectionInfo ldapConnectionInfo;
      try
      {
        SecureString password = SyncSource.GetPasswordByID(source.ID);
        // The secure password is converted to a plain string because the connection info object
        // holds it as text; the log line below writes only host, port and user name.
        ldapConnectionInfo = new LdapConnectionInfo()
        {
          Host = source.Hostname,
          Port = (ushort)source.Port,
          Username = source.UserName,
          Password = password.ConvertToUnsecureString()
        };

        _logger.InfoFormat("Created connection to [{0}], port [{1}] for username [{2}].", ldapConnectionInfo.Host, ldapConnectionInfo.Port, ldapConnectionInfo.Username);
      }
      catch (Exception exception)
      {
        LogException(exception, "Initialize Ldap connection information.");
        logger.LogEvent(XmlSyncLogger.EventType.Error, (int)SyncErrorCodes.ADConnectionInfo, LocalizedStrings.DWGUICODE_YS0_1);
        throw;
      }
      return ldapConnectionInfo;
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Pairs a directory entry with the stored user that has the same SID, plus the license type of
    /// the group the entry was found through. A user who belongs to several groups gets one pair
    /// per group, and all of those pairs share the same stored-user instance; UpdateUsers relies on
    /// that.
    /// </summary>
    private class LicensedLdapUserPair
    {
      #region Fields

      #region Public

      public IDirectoryUser DirectoryUser { get; private set; }
      public LicensedUser LicensedUser { get; private set; }
      public LicensedUser.UserLicenseType License { get; private set; }

      #endregion

      #endregion

      public LicensedLdapUserPair(IDirectoryUser directoryUser, LicensedUser licensedUser, LicensedUser.UserLicenseType license)
      {
        this.DirectoryUser = directoryUser;
        this.LicensedUser = licensedUser;
        this.License = license;
      }
    }

    private static void LogException(Exception exception, string operation)
    {
      _logger.ErrorFormat("Exception caught during '{0}'. Exception type:{1}, Exception message:{2}, Exception stack trace: {3}.",
        operation, exception.GetType(), exception.Message, exception.StackTrace);
    }

    /// <summary>
    /// Overload resolution picks this version only when the argument's static type is
    /// LDAPException, as in SynchronizeSource's LDAP catch. It adds the LDAP error code, its name
    /// and its description.
    /// </summary>
    private static void LogException(LDAPException exception, string operation)
    {
      LDAPExceptionInfo info = exception.LDAPErrorCode;
      _logger.ErrorFormat("LDAPException caught during {0}. ExceptionCode: {1} -> {2}, Description: {3}, Exception type:{4}, Exception message:{5}, Exception stack trace: {6}.",
          operation, info.ErrorCode, info.Name, info.Description, exception.GetType(), exception.Message, exception.StackTrace);
    }

    /// <summary>
    /// Matching is done by SID, so stored users without a SID take no part in any set. For each
    /// group, members whose SID is already stored become update pairs carrying that group's license
    /// type, and the rest go into that group's add list. Deletions are worked out only after every
    /// group has been read. A duplicate SID or login name among stored users makes ToDictionary
    /// throw, and SynchronizeSource's general catch then ends the run as InternalError.
    /// </summary>
    private static void GetUsersToAddDeleteUpdate(SyncSource source, ILDAPProvider provider,
      out IDictionary<SyncGroup, IList<IDirectoryUser>> usersToAdd,
      out IList<LicensedUser> usersToDelete,
      out IList<LicensedLdapUserPair> usersToUpdate,
      out IDictionary<string, LicensedUser> existingADUsers, XmlSyncLogger logger, SyncCancellationSource cancellation)
    {
      // Only groups linked to this source are read; a source with no groups gives empty add and
      // update sets, so every stored user of the source becomes a deletion candidate.
      IEnumerable<SyncGroup> syncGroups = SyncGroupList.GetSyncGroupsBySourceId(source.ID);
      
      LicensedUserList allLicensedUsers = LicensedUserList.GetLicensedUsers(LicensedUserList.SearchCriteriaEnum.All);

      // Dictionary of users with SID in which we will store existing users to be updated
      IDictionary<string, LicensedUser> currentUsers = allLicensedUsers.Where(el => !string.IsNullOrEmpty(el.SID)).ToDictionary(el => el.SID);

      // Keyed by login name rather than SID so that AddUsers can detect a new user whose login
      // name clashes with a stored one, including users already marked as deleted.
      existingADUsers = allLicensedUsers.Where(el => !string.IsNullOrEmpty(el.SID)).ToDictionary(el => el.LoginName);

      _logger.DebugFormat("Read from database [{0}] users.", currentUsers.Count);

      usersToAdd = new Dictionary<SyncGroup, IList<IDirectoryUser>>();
      usersToDelete = new List<LicensedUser>();
      usersToUpdate = new List<LicensedLdapUserPair>();

      IList<IDirectoryUser> activeDirectoryUsers;
      foreach (SyncGroup syncGroup in syncGroups)
      {
        // Breaking here leaves the out collections partly filled. That does no harm, because
        // SynchronizeSource checks the cancellation flag again before each apply step and skips
        // all of them.
        if (cancellation.IsCancellationRequested)
        {
          break;
        }
        _logger.DebugFormat("Get Active Directory users from group with Name [{0}], ID [{1}]", syncGroup.Name, syncGroup.GroupLdapId);
        try
        {
          // ToList reads the membership once, so the count logged next and the loop below work on
          // the same snapshot.
          activeDirectoryUsers = provider.GetUsersOf(DirectoryIdentifier.SID, syncGroup.GroupLdapId.ToString(), true).ToList();
          _logger.DebugFormat("Read from Active Directory [{0}] users.", activeDirectoryUsers.Count);
        }
        catch (LDAPNoSuchContainerException exception)
        {
          // A group missing from the directory is logged as a warning and skipped. Its stored
          // members are then found in no group unless another group lists them, so
          // GetDeleteUsersList picks them up as deletion candidates.
          logger.LogEvent(XmlSyncLogger.EventType.Warn, (int)SyncErrorCodes.ADNoGroupFound,
            string.Format(LocalizedStrings.DWGUICODE_YS0_2, syncGroup.GroupLdapId));
          string message =
            string.Format("Group with name [{0}], GUID [{1}] is not present in AD. Exception Message [{2}].",
              syncGroup.Name, syncGroup.ID, exception.Message);
          _logger.Debug(message);
          EventLogger.Instance.LogWarning(message, EventLogger.EventId.SourceSynchronization);
          continue;
        }

        IList<IDirectoryUser> directoryUsersToAdd = new List<IDirectoryUser>();
        foreach (IDirectoryUser user in activeDirectoryUsers)
        {
          if (cancellation.IsCancellationRequested)
          {
            break;
          }
          // A user found in two groups yields two pairs here, one per group license type;
          // UpdateUsers decides which one wins.
          if (currentUsers.ContainsKey(user.SID))
          {
            usersToUpdate.Add(new LicensedLdapUserPair(user, currentUsers[user.SID], syncGroup.LicenseType));
          }
          else
          {
            directoryUsersToAdd.Add(user);
          }
        }
        // Every group that was read gets an entry, even an empty list, and a group cut short by
        // cancellation keeps the users collected so far.
        usersToAdd.Add(syncGroup, directoryUsersToAdd);
      }

      // This runs after all groups so that membership in any group protects a stored user from
      // deletion.
      GetDeleteUsersList(source, usersToAdd, usersToDelete, usersToUpdate, cancellation, currentUsers);

      _logger.DebugFormat("Users to Add [{0}], Users to Update [{1}], Users to Delete [{2}]",
        usersToAdd.Sum(el => el.Value.Count), usersToUpdate.Count, usersToDelete.Count);
    }

    /// <summary>
    /// Candidates are stored users with a SID that are not marked deleted and whose SyncSourceIDs
    /// contain this source. A candidate is deleted only when no update pair holds it and no add
    /// list has its SID. Example: stored users A and B both list source S, group G contains only B,
    /// so B has an update pair and only A is added to usersToDelete.
    /// </summary>
    private static void GetDeleteUsersList(SyncSource source, IDictionary<SyncGroup, IList<IDirectoryUser>> usersToAdd, IList<LicensedUser> usersToDelete, IList<LicensedLdapUserPair> usersToUpdate, SyncCancellationSource cancellation, IDictionary<string, LicensedUser> currentUsers)
    {
      foreach (KeyValuePair<string, LicensedUser> currentUser in currentUsers
        .Where(el => !el.Value.MarkedAsDeleted && (el.Value.SyncSourceIDs != null && el.Value.SyncSourceIDs.Contains(source.ID))))
      {
        if (cancellation.IsCancellationRequested)
        {
          break;
        }

        // The comparison is made against the instances held by the update pairs, which are the
        // same objects taken from currentUsers.
        if (!usersToUpdate.Any(user => user.LicensedUser == currentUser.Value))
        {
          // If there is no users to add
          if (!usersToAdd.Any(group => (group.Value.Any(user => user.SID == currentUser.Key))))
            {
              usersToDelete.Add(currentUser.Value);
            }
        }
      }
    }

    /// <summary>
    /// Detaches this source from each user and marks a user as deleted only when no sources remain,
    /// so a user shared with another source keeps its record. The returned count covers only users
    /// actually marked deleted. An ApplicationException is logged as DbReadWriteError and any other
    /// exception as InternalError; either way the loop goes on with the next user.
    /// </summary>
    private static int DeleteUsers(IEnumerable<LicensedUser> users, Guid syncSourceId, XmlSyncLogger syncLogger, SyncCancellationSource cancellation)
    {
      int removedCount = 0;
      foreach (LicensedUser user in users)
      {
        if (cancellation.IsCancellationRequested)
        {
          break;
        }
        try
        {
          _logger.DebugFormat("Delete source from user with Name [{0}], ID [{1}]", user.LoginName, user.UserId);
          var result = LicensedUser.RemoveSyncSource(user.UserId, syncSourceId);
          switch (result)
          {
            // The last source was removed, so the user is soft-deleted; a failed mark is logged as
            // an error and not counted.
            case LicensedUser.RemoveSyncSourceStatus.AllSourcesDeleted:
              _logger.DebugFormat("Mark as Deleted user with Name [{0}], ID [{1}]", user.LoginName, user.UserId);
              if (!LicensedUser.MarkAsDeleted(user.UserId, user.LoginName))
              {
                syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int)SyncErrorCodes.DbReadWriteError, string.Format(LocalizedStrings.DWGUICODE_YS0_3, user.LoginName));
                _logger.WarnFormat("Cannot mark as deleted user with Name [{0}], ID [{1}]", user.LoginName, user.UserId);
              }
              else
              {
                syncLogger.LogUser(XmlSyncLogger.UserType.Deleted, user, false);
                removedCount++;
              }
              break;
            // Other sources still reference the user, so the record stays active and is not
            // counted as removed.
            case LicensedUser.RemoveSyncSourceStatus.MoreSources:
              _logger.DebugFormat("User with Name [{0}], ID [{1}] has more sync sources.", user.LoginName, user.UserId);
              break;
            // The store found no source to remove, which is reported the same way as a failed
            // delete.
            case LicensedUser.RemoveSyncSourceStatus.NoSourcesFound:
              syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int)SyncErrorCodes.DbReadWriteError, string.Format(LocalizedStrings.DWGUICODE_YS0_3, user.LoginName));
              _logger.WarnFormat("Cannot mark as deleted user with Name [{0}], ID [{1}]", user.LoginName, user.UserId);
              break;
          }

        }
        catch (ApplicationException exception)
        {
          syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.DbReadWriteError, string.Format(LocalizedStrings.DWGUICODE_YS0_3, user.LoginName));
          LogException(exception, "Delete User");
        }
        catch (Exception e)
        {
          syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.InternalError, string.Format(LocalizedStrings.DWGUICODE_YS0_3, user.LoginName));
          LogException(e, "Delete User");
        }

      }

      return removedCount;
    }

    /// <summary>
    /// Applies directory data to matched users, restores soft-deleted ones and tries to enable them
    /// while seats remain. Seat counts are read once and decremented locally. Pairs are visited in
    /// ascending license-type order, and the first pair seen for a SID is applied while later pairs
    /// for that SID are skipped, except for the re-license case below. If the license could not be
    /// read, freeSeats is empty, indexing it throws KeyNotFoundException, and the per-pair catch
    /// logs that as InternalError.
    /// </summary>
    private static int UpdateUsers(IEnumerable<LicensedLdapUserPair> userPairs, Guid syncSourceId, XmlSyncLogger syncLogger, SyncCancellationSource cancellation)
    {
      IDictionary<LicensedUser.UserLicenseType, int> freeSeats = GetFreeLicenseSeats(syncLogger);

      Dictionary<string, LicensedUser> updatedUsers = new Dictionary<string, LicensedUser>();
      // Holds users that went through the restore branch, whether or not they ended up enabled;
      // only these can be re-licensed from a later group.
      Dictionary<string, LicensedUser> enabledUsers = new Dictionary<string, LicensedUser>();

      // Sorting by license so every enabled user will not go back to disabled list
      foreach (LicensedLdapUserPair userPair in userPairs.OrderBy(el => el.License))
      {
        if (cancellation.IsCancellationRequested)
        {
          break;
        }

        string currentUserInfo = string.Format("Update user with Name [{0}], ID [{1}], SID [{2}] ",
              userPair.LicensedUser.LoginName, userPair.LicensedUser.UserId, userPair.LicensedUser.SID);

        try
        {
          if (updatedUsers.ContainsKey(userPair.DirectoryUser.SID))
          {
            // Example: user X is in groups G1 (DRS) and G2 (MRC). If G1's pair restored X but no
            // DRS seat was free, X is still disabled. When G2's pair arrives with free MRC seats,
            // this condition holds and X is processed again with MRC.
            if (enabledUsers.ContainsKey(userPair.DirectoryUser.SID) && !enabledUsers[userPair.DirectoryUser.SID].UserEnabled
              && userPair.License != LicensedUser.UserLicenseType.None && userPair.License != enabledUsers[userPair.DirectoryUser.SID].LicenseType
              &&
              freeSeats[userPair.License] > 0)
            {
              _logger.DebugFormat("Change license for user with LoginName [{0}], SID [{1}]. It was restored from another group.", updatedUsers[userPair.DirectoryUser.SID].LoginName, userPair.DirectoryUser.SID);
              // Both pairs hold the same stored-user instance, so setting this flag sends the
              // current pair back through the restore branch with the new license. The dictionary
              // entries are removed so that the Add calls further down do not throw.
              enabledUsers[userPair.DirectoryUser.SID].MarkedAsDeleted = true;
              updatedUsers.Remove(userPair.DirectoryUser.SID);
              enabledUsers.Remove(userPair.DirectoryUser.SID);
            }
            else
            {
              _logger.DebugFormat("Skip user with LoginName [{0}], SID [{1}] already updated from another group.", updatedUsers[userPair.DirectoryUser.SID].LoginName, userPair.DirectoryUser.SID);
              continue;
            }
          }
          _logger.Debug(currentUserInfo);
          // Display name, login name and description are refreshed from the directory on every
          // update, including for users who are not being restored.
          userPair.LicensedUser.FullName = userPair.DirectoryUser.DisplayName;
          userPair.LicensedUser.LoginName = GetLoginName(userPair.DirectoryUser);
          userPair.LicensedUser.Description = userPair.DirectoryUser.Description;

          // Update list of syncIDs 
          if (userPair.LicensedUser.SyncSourceIDs == null || !userPair.LicensedUser.SyncSourceIDs.Contains(syncSourceId))
          {
            if (LicensedUser.AddSyncSource(userPair.LicensedUser.UserId, syncSourceId))
            {
              _logger.DebugFormat("Added sync source id [{0}] for user with LoginName [{1}], SID [{2}]", syncSourceId, userPair.LicensedUser.LoginName, userPair.LicensedUser.SID);
            }
            else
            {
              _logger.ErrorFormat("Cannot add sync source id [{0}] for user with LoginName [{1}], SID [{2}]", syncSourceId, userPair.LicensedUser.LoginName, userPair.LicensedUser.SID);
              syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.DbReadWriteError, string.Format(LocalizedStrings.DWGUICODE_YS0_6, userPair.LicensedUser.LoginName));
            }
          }

          // restore marked as deleted user
          bool enabled = userPair.LicensedUser.UserEnabled;
          if (userPair.LicensedUser.MarkedAsDeleted)
          {
            _logger.DebugFormat("Restore user with LoginName [{0}], SID [{1}]", userPair.LicensedUser.LoginName, userPair.LicensedUser.SID);
            userPair.LicensedUser.MarkedAsDeleted = false;
            userPair.LicensedUser.MarkedAsDeletedDate = null;
            userPair.LicensedUser.LicenseType = userPair.License;
            // The restore is saved before enabling is attempted, so a refused enable leaves the
            // user restored but disabled, with the group's license type.
            userPair.LicensedUser.Save();
            // A seat is used up only when enabling succeeds; a None license is restored without
            // any attempt to enable it.
            if (userPair.License != LicensedUser.UserLicenseType.None && freeSeats[userPair.License] > 0)
            {
              if (TryEnableUser(userPair.LicensedUser, syncLogger))
              {
                enabled = true;
                freeSeats[userPair.License]--;
              }
            }
            else
            {
              if (userPair.License != LicensedUser.UserLicenseType.None)
              {
                syncLogger.LogEvent(XmlSyncLogger.EventType.Warn, (int)SyncErrorCodes.LicenseFail,
                  string.Format(LocalizedStrings.DWGUICODE_YS0_8, userPair.LicensedUser.LoginName));
                _logger.DebugFormat("There is no free seats for [{0}] license.", userPair.License);
              }
            }

            enabledUsers.Add(userPair.DirectoryUser.SID, userPair.LicensedUser);
          }
          else
          {
            // Users who are not soft-deleted only get their refreshed profile fields saved; their
            // license type and enabled state are left unchanged.
            userPair.LicensedUser.Save();
          }


          updatedUsers.Add(userPair.DirectoryUser.SID, userPair.LicensedUser);
          syncLogger.LogUser(XmlSyncLogger.UserType.Updated, userPair.LicensedUser, enabled);
        }
        catch (ApplicationException exception)
        {
          syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.DbReadWriteError, string.Format(LocalizedStrings.DWGUICODE_YS0_7, GetLoginName(userPair.DirectoryUser)));
          LogException(exception, currentUserInfo);
        }
        catch (Exception e)
        {
          syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.InternalError, string.Format(LocalizedStrings.DWGUICODE_YS0_7, GetLoginName(userPair.DirectoryUser)));
          LogException(e, currentUserInfo);
        }
      }

      // Counts distinct SIDs updated without error, not pairs; pairs that were skipped or failed
      // are not counted.
      return updatedUsers.Count;
    }

    /// <summary>
    /// Creates stored users for directory members with unknown SIDs, visiting groups in ascending
    /// license-type order and re-reading free seats. A SID seen in an earlier group is not created
    /// again: it is skipped, unless it was added disabled and this group offers a different
    /// non-None license with a free seat, in which case enabling is retried. Per-user failures are
    /// logged and the loop moves on.
    /// </summary>
    private static int AddUsers(IDictionary<SyncGroup, IList<IDirectoryUser>> groupedUsers, IDictionary<string, LicensedUser> existingADUsers, Guid syncSourceId, XmlSyncLogger syncLogger, SyncCancellationSource cancellation)
    {
      Dictionary<string, LicensedUser> addedUsers = new Dictionary<string, LicensedUser>();
      IDictionary<LicensedUser.UserLicenseType, int> freeSeats = GetFreeLicenseSeats(syncLogger); // KeyValue = number of free license type seats
      // Sorting by license so every enabled user will not go back to disabled list
      foreach (
        KeyValuePair<SyncGroup, IList<IDirectoryUser>> group in
          groupedUsers.OrderBy(el => el.Key.LicenseType))
      {
        if (cancellation.IsCancellationRequested)
        {
          break;
        }

        foreach (IDirectoryUser user in group.Value)
        {
          if (cancellation.IsCancellationRequested)
          {
            break;
          }
          try
          {
            LicensedUser newUser;
            if (addedUsers.ContainsKey(user.SID))
            {
              if (!addedUsers[user.SID].UserEnabled && group.Key.LicenseType != LicensedUser.UserLicenseType.None
                && group.Key.LicenseType != addedUsers[user.SID].LicenseType &&
                freeSeats[group.Key.LicenseType] > 0)
              {
                // Reuses the instance created for the earlier group instead of creating a second
                // record for the same SID.
                newUser = addedUsers[user.SID];
                newUser.LicenseType = group.Key.LicenseType;
                _logger.DebugFormat("Change user license with LoginName [{0}], SID [{1}] to license [{2}].", GetLoginName(user), user.SID, group.Key.LicenseType);
              }
              else
              {
                _logger.DebugFormat("Skip user with LoginName [{0}], SID [{1}] already added from another group.", GetLoginName(user), user.SID);
                continue;
              }
            }
            else
            {
              // Create free room for new user if there is no user with the same login name.
              string loginName = GetLoginName(user);
              // A login name already held by a stored user blocks the add unless that old record
              // can be permanently removed first.
              if (!CreateFreeRoomForNewUser(existingADUsers, loginName))
              {
                _logger.WarnFormat("Cannot add user with login name [{0}], user with the same login name already exist.", loginName);
                syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.DbReadWriteError, string.Format(LocalizedStrings.DWGUICODE_YS0_21, GetLoginName(user)));
                continue;
              }

              _logger.DebugFormat("Create user with LoginName [{0}], SID [{1}] license type [{2}].",
                loginName, user.SID, group.Key.LicenseType);
              // The user is built in memory here and is persisted by TryAddUserEnabled below, or
              // by TryEnableUser in the re-license path.
              newUser = LicensedUser.NewLicensedUser(GetLoginName(user), user.DisplayName, null, false, group.Key.LicenseType, user.Description, user.SID, syncSourceId);
            }
            newUser.RequiredPasswordChange = false;
            // Example: with freeSeats[MRC] = 1 and two new MRC users, the first is saved enabled
            // and the count drops to 0. The second then takes the else branch, gets a LicenseFail
            // warning and is saved disabled.
            if (group.Key.LicenseType != LicensedUser.UserLicenseType.None && freeSeats[group.Key.LicenseType] > 0)
            {
              bool enabled = addedUsers.ContainsKey(user.SID)
                ? TryEnableUser(newUser, syncLogger)
                : TryAddUserEnabled(newUser, true, syncLogger);
              if (enabled)
              {
                freeSeats[group.Key.LicenseType]--;
              }
            }
            else
            {
              if (group.Key.LicenseType != LicensedUser.UserLicenseType.None)
              {
                syncLogger.LogEvent(XmlSyncLogger.EventType.Warn, (int)SyncErrorCodes.LicenseFail,
                  string.Format(LocalizedStrings.DWGUICODE_YS0_8, newUser.LoginName));
                _logger.DebugFormat("There is no free seats for [{0}] license.", group.Key.LicenseType);
              }
              // When saving as disabled, TryAddUserEnabled rethrows any failure, which lands in
              // the per-user catch below.
              TryAddUserEnabled(newUser, false, syncLogger);
            }

            // Re-licensed users are logged as Added again, but they are counted only once because
            // addedUsers is keyed by SID.
            syncLogger.LogUser(XmlSyncLogger.UserType.Added, newUser);
            if (!addedUsers.ContainsKey(user.SID))
            {
              addedUsers.Add(user.SID, newUser);
            }
          }
          catch (ApplicationException exception)
          {
            syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.DbReadWriteError, string.Format(LocalizedStrings.DWGUICODE_YS0_9, GetLoginName(user)));
            LogException(exception, "Add User");
          }
          catch (Exception e)
          {
            syncLogger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.InternalError, string.Format(LocalizedStrings.DWGUICODE_YS0_9, GetLoginName(user)));
            LogException(e, "Add User");
          }
        }
      }

      return addedUsers.Count;
    }

    /// <summary>
    /// Returns true when the login name is free. On a clash, it looks the stored user up by that
    /// user's SID; if the lookup returns null, the old record is permanently deleted and the name
    /// is freed. If the lookup returns a user, the add is refused.
    /// </summary>
    private static bool CreateFreeRoomForNewUser(IDictionary<string, LicensedUser> existingADUsers, string loginName)
    {
      if (existingADUsers.ContainsKey(loginName))
      {
        var user = existingADUsers[loginName];
        var activeDirUser = LicensedUser.GetLicensedUser(user.SID);
        if (activeDirUser == null)
        {
          _logger.DebugFormat("Permanently remove user [{0}]", user.LoginName);
          LicensedUser.DeleteLicensedUser(user.UserId, user.LoginName);
          return true;
        }
        _logger.DebugFormat("Cannot permanently remove user [{0}]. Is it not marked as deleted.", user.LoginName);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Saves the new user with the requested enabled flag and returns true only if that first save
    /// succeeds. If enabling fails because of a user-count license exception, the user is saved
    /// again as disabled and false is returned. Any other failure, or any failure while saving as
    /// disabled, is rethrown, and a failure in the second save also propagates.
    /// </summary>
    private static bool TryAddUserEnabled(LicensedUser newUser, bool enabled, XmlSyncLogger logger)
    {
      bool enabledState = true;
      newUser.UserEnabled = enabled;
      try
      {
        newUser.Save();
        _logger.DebugFormat("User with LoginName [{0}], SID [{1}] added as enabled [{2}].", newUser.LoginName, newUser.SID, enabled);
      }
      catch (DataPortalException exception)
      {
        LogException(exception, "Add User");
        enabledState = false;
        _logger.DebugFormat("Cannot add User with LoginName [{0}], SID [{1}] as enabled [{2}].", newUser.LoginName, newUser.SID, enabled);
        // A CSLA DataPortalException can wrap the real license exception, so its InnerException
        // chain is searched instead of its own type.
        if (enabled && IsUserCountLicenseException(exception, "Add User"))
        {
          newUser.UserEnabled = false;
          newUser.Save();
          _logger.DebugFormat("User with LoginName [{0}], SID [{1}] added as disabled.", newUser.LoginName, newUser.SID);
        }
        else
        {
          throw;
        }
      }
      catch (Exception exception)
      {
        LogException(exception, "Add User");
        enabledState = false;
        _logger.DebugFormat("Cannot add User with LoginName [{0}], SID [{1}] as enabled [{2}].", newUser.LoginName, newUser.SID, enabled);
        if (enabled && (exception is UsersCountExceededLicenseException || exception is UsersCountFullLicenseException))
        {
          logger.LogEvent(XmlSyncLogger.EventType.Warn, (int)SyncErrorCodes.LicenseFail,
            string.Format(LocalizedStrings.DWGUICODE_YS0_8, newUser.LoginName));
          newUser.UserEnabled = false;
          newUser.Save();
          _logger.DebugFormat("User with LoginName [{0}], SID [{1}] added as disabled.", newUser.LoginName, newUser.SID);
        }
        else
        {
          throw;
        }
      }
      return enabledState;
    }

    /// <summary>
    /// Walks the InnerException chain, logging each level, and returns true at the first user-count
    /// license exception. Example: a DataPortalException wrapping a UsersCountFullLicenseException
    /// logs twice and returns true; reaching a null inner exception returns false.
    /// </summary>
    private static bool IsUserCountLicenseException(Exception ex, string operation)
    {
      if (ex == null)
      {
        return false;
      }
      _logger.ErrorFormat("Exception caught during '{0}'. Exception type:{1}, Exception message:{2}, Exception stack trace: {3}.",
      operation, ex.GetType(), ex.Message, ex.StackTrace);
      
      if (ex is UsersCountExceededLicenseException || ex is UsersCountFullLicenseException)
      {
        return true;
      }

      // Check innerexception
      return IsUserCountLicenseException(ex.InnerException, operation);
    }

    /// <summary>
    /// Returns the store's enable result. A user-count license refusal, whether direct or wrapped
    /// in a DataPortalException, becomes a LicenseFail warning and a false result. Every other
    /// exception is rethrown for the caller's per-user catch.
    /// </summary>
    private static bool TryEnableUser(LicensedUser user, XmlSyncLogger logger)
    {
      bool tryEnable;
      try
      {
        tryEnable = LicensedUser.EnableUser(user.UserId, user.LoginName, true);
        _logger.DebugFormat("User with LoginName [{0}], SID [{1}] has enabled state [{2}]", user.LoginName, user.SID, tryEnable);
      }
      catch (DataPortalException exception)
      {
        LogException(exception, "Enable User");
        tryEnable = false;
        if (IsUserCountLicenseException(exception, "Enable User"))
        {
          logger.LogEvent(XmlSyncLogger.EventType.Warn, (int)SyncErrorCodes.LicenseFail,
              string.Format(LocalizedStrings.DWGUICODE_YS0_8, user.LoginName));
          _logger.DebugFormat("Cannot enable User with LoginName [{0}], SID [{1}]", user.LoginName, user.SID);
        }
        else
        {
          throw;
        }
      }
      catch (Exception exception)
      {
        LogException(exception, "Enable User");
        if ((exception is UsersCountExceededLicenseException || exception is UsersCountFullLicenseException))
        {
          logger.LogEvent(XmlSyncLogger.EventType.Warn, (int)SyncErrorCodes.LicenseFail,
              string.Format(LocalizedStrings.DWGUICODE_YS0_8, user.LoginName));
          _logger.DebugFormat("Cannot enable User with LoginName [{0}], SID [{1}]", user.LoginName, user.SID);
        }
        else
        {
          throw;
        }
        tryEnable = false;
      }
      return tryEnable;
    }

    private static string GetLoginName(IDirectoryUser directoryUser)
    {
      return string.Format(@"{0}\{1}", GetDomainName(directoryUser), directoryUser.SAMAccountName);
    }

    /// <summary>
    /// Keeps the components of the distinguished name that start with an exact, case-sensitive
    /// "DC=" and joins them with dots. A DN with no such component gives an empty domain, so the
    /// login name starts with a backslash.
    /// </summary>
    private static string GetDomainName(IDirectoryUser directoryUser)
    {
      List<string> domainParts = new List<string>();
      string[] dnParts = directoryUser.DistinguishedName.Split(',');
      foreach (string part in dnParts)
      {
        if (part.StartsWith("DC=", StringComparison.InvariantCulture))
        {
          domainParts.Add(part.Substring(3));
        }
      }
      return string.Join(".", domainParts);
    }

    /// <summary>
    /// Only the DRS and MRC keys are filled. If reading the license fails, the error is logged and
    /// the dictionary comes back empty, or with just DRS if the second read failed, and callers
    /// indexing a missing key then throw.
    /// </summary>
    private static IDictionary<LicensedUser.UserLicenseType, int> GetFreeLicenseSeats(XmlSyncLogger logger)
    {
      IDictionary<LicensedUser.UserLicenseType, int> freeLicenseSeats = new Dictionary<LicensedUser.UserLicenseType, int>();
      try
      {
        License license = License.GetLicense();
        freeLicenseSeats.Add(LicensedUser.UserLicenseType.DRS, (int) license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.DRS));
        freeLicenseSeats.Add(LicensedUser.UserLicenseType.MRC, (int) license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.MRC));
      }
      catch (Exception exception)
      {
        logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.LicenseFail, LocalizedStrings.DWGUICODE_YS0_10);
        LogException(exception, "Get available licenses.");
      }

      return freeLicenseSeats;
    }

    #endregion

    #region Public Static Methods

    /// <summary>
    /// With no provider given, the other overload builds an LDAP provider from the source's stored
    /// connection settings.
    /// </summary>
    public static void SynchronizeSource(SyncSource source, CancellationToken cancellationToken)
    {
      SynchronizeSource(null, source, cancellationToken);
    }

    public static void SynchronizeSource(ILDAPProvider ldapProvider, SyncSource source, CancellationToken cancellationToken)
    {
      _logger.InfoFormat("SourceSynchronizer - started for source id [{0}].", source.ID);

      // The linked source cancels when either the caller's token fires or StopSynchronization
      // calls Cancel.
      SyncCancellationSource cancellation = new SyncCancellationSource(CancellationTokenSource.CreateLinkedTokenSource(cancellationToken));
      _cancellationTokenSources.TryAdd(source.ID, cancellation);
      int usersAdded = 0;
      int usersRemoved = 0;
      int usersUpdated = 0;

      // Each run gets its own sync log; its error and warning counts set the final status in the
      // finally block.
      XmlSyncLogger logger = XmlSyncLogger.CreateLogger(source);

      System.Diagnostics.Stopwatch syncSourceStopWatch = new System.Diagnostics.Stopwatch();

      try
      {
        syncSourceStopWatch.Start();
        // The Synchronizing flag is cleared together with MarkForManualSync in the finally block,
        // whatever the outcome.
        SyncSource.AddAction(source.ID, SyncSource.SourceActions.Synchronizing);
        // For scheduled runs the next time is planned before any work starts, so the schedule
        // moves on even if this run fails.
        if (!source.Action.HasFlag(SyncSource.SourceActions.MarkForManualSync))
        {
          DateTime nextSyncTime = SyncSource.PlanNextSyncDateTime(source, DateTime.UtcNow);
          SyncSource.SetNextSync(source.ID, nextSyncTime);
          _logger.InfoFormat("NextSync is set to [{0}] for Source with Name [{1}], ID [{2}].", nextSyncTime, source.Name,
            source.ID);
        }

        ILDAPProvider provider = ldapProvider;
        if (ldapProvider == null)
        {
          provider = new LDAPProvider(GetLdapConnectionInfo(source, logger).ToILDAPSource());
        }
        try
        {
          provider.Connect();

          IDictionary<SyncGroup, IList<IDirectoryUser>> newUsers = null;
          IList<LicensedUser> usersToRemove = null;
          IList<LicensedLdapUserPair> usersToUpdate = null;
          IDictionary<string, LicensedUser> existingADUsers = null;
          // Once cancellation is requested it stays requested, so when this read is skipped the
          // apply steps below are skipped as well and never receive the null lists.
          if (!cancellation.IsCancellationRequested)
          {
            GetUsersToAddDeleteUpdate(source, provider, out newUsers, out usersToRemove, out usersToUpdate, out existingADUsers, logger, cancellation);
          }
          try
          {
            // All directory reads are finished at this point, so the connection is closed before
            // the database changes. A disconnect failure is only logged.
            provider.Disconnect();
          }
          catch (Exception exception)
          {
            LogException(exception, "Disconnect from Ldap");
            logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.ADDisconnect, LocalizedStrings.DWGUICODE_YS0_12);
          }

          // Each step runs only if no cancellation has been requested yet, so a stop request
          // issued partway through leaves later steps undone.
          if (!cancellation.IsCancellationRequested)
          {
            usersRemoved = DeleteUsers(usersToRemove, source.ID, logger, cancellation);
          }
          if (!cancellation.IsCancellationRequested)
          {
            usersUpdated = UpdateUsers(usersToUpdate, source.ID, logger, cancellation);
          }
          if (!cancellation.IsCancellationRequested)
          {
            usersAdded = AddUsers(newUsers, existingADUsers, source.ID, logger, cancellation);
          }

        }
        finally
        {
          // The provider is disposed even when Connect or the read phase throws.
          provider.Dispose();
        }
      }
      catch (LDAPException exception)
      {
        LogException(exception, "Source synchronization");
        // The LDAP error name picks the sync-log code, so that bad credentials, missing rights and
        // an unreachable server are told apart; any other name falls back to ADInternalError.
        switch (exception.LDAPErrorCode.Name)
        {
          case ("LDAP_INVALID_CREDENTIALS"):
            logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.ADInvalidCredentials, LocalizedStrings.DWGUICODE_YS0_13);
            break;
          case ("LDAP_INSUFFICIENT_ACCESS"):
            logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.ADInsufficientRights, LocalizedStrings.DWGUICODE_YS0_14);
            break;
          case ("LDAP_SERVER_DOWN"):
            logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.ADServerDown, LocalizedStrings.DWGUICODE_YS0_15);
            break;
          default:
            logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.ADInternalError, LocalizedStrings.DWGUICODE_YS0_5);
            break;
        }
      }
      catch (ApplicationException exception)
      {
        LogException(exception, "Source synchronization");
        logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.DbReadWriteError, LocalizedStrings.DWGUICODE_YS0_5);
      }
      catch (Exception exception)
      {
        LogException(exception, "Source synchronization");
        logger.LogEvent(XmlSyncLogger.EventType.Error, (int) SyncErrorCodes.InternalError, LocalizedStrings.DWGUICODE_YS0_5);
      }
      finally
      {
        try
        {
          // Cleared first so that the source does not stay flagged as synchronizing if the status
          // writing below throws.
          SyncSource.RemoveAction(source.ID, SyncSource.SourceActions.MarkForManualSync | SyncSource.SourceActions.Synchronizing);
          if (cancellation.IsCancellationRequested)
          {
            // This warning means a run that was cancelled without errors ends with status Warning
            // instead of Success.
            logger.LogEvent(XmlSyncLogger.EventType.Warn, (int) SyncErrorCodes.CancellationRequested, LocalizedStrings.DWGUICODE_YS0_20);
          }
          syncSourceStopWatch.Stop();
          string friendlyTimeSpan = DateTimeHelper.GetFriendlyTimeSpan(TimeSpan.FromMilliseconds(syncSourceStopWatch.ElapsedMilliseconds));
          string description = string.Format(LocalizedStrings.DWGUICODE_YS0_18, logger.ErrorCount,
              logger.WarnCount, friendlyTimeSpan, usersAdded, usersUpdated, usersRemoved, logger.Filename);

          SyncSource.LastSyncStatusCode statusCode;
          // Errors take priority over warnings. Both Error and Warning runs go to the event log as
          // warnings; only a clean run is logged as info.
          if (logger.ErrorCount > 0)
          {
            statusCode = SyncSource.LastSyncStatusCode.Error;
            EventLogger.Instance.LogWarning(string.Format("Synchronization of [{0}] {1}", source.Name, description), EventLogger.EventId.SourceSynchronization);
          }
          else if (logger.WarnCount > 0)
          {            
            statusCode = SyncSource.LastSyncStatusCode.Warning;
            EventLogger.Instance.LogWarning(string.Format("Synchronization of [{0}] {1}", source.Name, description), EventLogger.EventId.SourceSynchronization);
          }
          else
          {
            statusCode = SyncSource.LastSyncStatusCode.Success;
            EventLogger.Instance.LogInfo(string.Format("Synchronization of [{0}] {1}", source.Name, description), EventLogger.EventId.SourceSynchronization);
          }
          string logStatusMessage = string.Format(LocalizedStrings.DWGUICODE_OF0_01, logger.ErrorCount, logger.WarnCount, (int) statusCode, logger.Filename);
          SyncSource.SetLastSyncStatus(source.ID, statusCode, logStatusMessage);

          logger.Close(description);
        }
        catch (Exception exception)
        {
          LogException(exception, "Synchronization finalization");
        }
        finally
        {
          // Runs even if status writing threw, so a StopSynchronization call waiting on this run
          // is released and the registry entry is removed.
          cancellation.Finished();
          _cancellationTokenSources.TryRemove(source.ID, out cancellation);
        }
      }

      _logger.InfoFormat("SourceSynchronizer - finished for source id [{0}].", source.ID);
    }

    /// <summary>
    /// Cancels the registered run and then blocks for at most two minutes until it signals
    /// completion. It returns after that limit whether or not the run has finished, and an unknown
    /// ID is only logged.
    /// </summary>
    public static void StopSynchronization(Guid syncSourceId)
    {
      _logger.InfoFormat("Try to stop synchronization with ID [{0}]", syncSourceId);

      SyncCancellationSource syncCancellationSource;
      if (_cancellationTokenSources.TryGetValue(syncSourceId, out syncCancellationSource))
      {
        try
        {
          _logger.InfoFormat("Cancel synchronization with ID [{0}]", syncSourceId);
          syncCancellationSource.Cancel();

          _logger.InfoFormat("Wait until synchronization with ID [{0}] will be cancelled.", syncSourceId);
          syncCancellationSource.WaitUntilFinished();

          _logger.InfoFormat("Synchronization with ID [{0}] is cancelled.", syncSourceId);
        }
        catch (Exception exception)
        {
          LogException(exception, "Stop Synchronization");
        }
      }
      else
      {
        _logger.InfoFormat("There is no sync source with ID [{0}] to be cancelled.", syncSourceId);

      }
    }

    #endregion
    #region Nested types

    /// <summary>
    /// Numeric codes are cast to int for sync-log entries: directory problems use 20 to 26, and 99
    /// is the catch-all.
    /// </summary>
    public enum SyncErrorCodes
    {
      LicenseFail = 1,
      TerminatedOnSync = 2,
      DbReadWriteError = 3,
      SyncLoggerFails = 4,
      CancellationRequested = 5,
      ADInvalidCredentials = 20,
      ADInsufficientRights = 21,
      ADServerDown = 22,
      ADNoGroupFound = 23,
      ADInternalError = 24,
      ADDisconnect = 25,
      ADConnectionInfo = 26,
      InternalError = 99,
    }

    /// <summary>
    /// Combines the run's linked token source with a manual-reset event that starts unset and is
    /// set once by Finished. Because the event stays set, a waiter that arrives later returns at
    /// once, and maxWaitTime limits how long StopSynchronization can block.
    /// </summary>
    private class SyncCancellationSource
    {
      private static readonly TimeSpan maxWaitTime = TimeSpan.FromMinutes(2);

      private CancellationTokenSource _cancellationTokenSource;
      private ManualResetEvent _syncResetEvent;

      public SyncCancellationSource(CancellationTokenSource cancellationTokenSource)
      {
        _cancellationTokenSource = cancellationTokenSource;
        _syncResetEvent = new ManualResetEvent(false);
      }

      public void Cancel()
      {
        _cancellationTokenSource.Cancel();
      }

      public bool IsCancellationRequested
      {
        get { return _cancellationTokenSource.IsCancellationRequested; }
      }

      public void Finished()
      {
        _syncResetEvent.Set();
      }

      public void WaitUntilFinished()
      {
        _syncResetEvent.WaitOne(maxWaitTime);
      }
    }

    #endregion
  }
}
