/*
 * Imports licensed users into the central server's user list from Active Directory groups or from
 * a five-column CSV file, and exports licensed users back to that CSV layout. Both imports first
 * load the active users into a case-insensitive dictionary keyed by login name. They then validate
 * each candidate's login name and create new users disabled. An existing user is changed only by
 * promoting a non-admin to admin. Each loop checks the caller's ref cancel flag and reports
 * whole-percent progress through HandleProgress only when the value changes; unless the AD
 * confirmation is refused, each method ends by passing the success count and total to
 * HandleStatus. The comma escape text replaces commas inside fields on export, and the CSV import
 * turns it back into commas.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Text;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public class ImportExportLicensedUsers
    {
        /// <summary>
        /// Passed only as the property name of the RuleArgs used for the CSV password check; no
        /// user is given this value here.
        /// </summary>
        internal const string DefaultPassword = "Password";

        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Replaces commas inside field values, because rows are split on every comma: a
        /// description "Sales, East" is exported as "Sales[comma] East" and the import turns it
        /// back.
        /// </summary>
        private readonly string commaEscape = "[comma]";

        /// <summary>
        /// Returns the IDs of users created or promoted to admin. defaultPasswordDelegate is called
        /// once per new user. confirmation receives the number of users found across all groups; a
        /// false answer ends the import before anything is saved and without calling finalStatus.
        /// </summary>
        public IEnumerable<Guid> ImportAD(string targetComputer, string userName, Func<string> passwordDelegate,
            IEnumerable<string> groupSidList, Func<string> defaultPasswordDelegate,
            LicensedUser.UserLicenseType licenseType, ref bool cancel, Func<int, bool> confirmation, Action<int> progress,
            Action<int, int> finalStatus)
        {
            _log.InfoFormat("Importing LicensedUsers to the Central Server from AD: {0}",
                string.IsNullOrEmpty(targetComputer) ? Environment.MachineName : targetComputer);
            var importedUsers = new List<Guid>();
            var successfulImported = 0;
            var processed = 0;
            var total = 0d;
            var progressPercentage = 0;
            // Case-insensitive keys make "JDoe" and "jdoe" one login; the Add below requires
            // active login names to be distinct ignoring case.
            var loginNamesAlreadyPrestent = new Dictionary<string, LicensedUser>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var licensedUser in LicensedUserList.GetLicensedUsers(LicensedUserList.SearchCriteriaEnum.Active))
                loginNamesAlreadyPrestent.Add(licensedUser.LoginName, licensedUser);
            using (var activeDirectoryBrowser = new ActiveDirectoryBrowser(targetComputer, userName, passwordDelegate))
            {
                var activeDirectoryUserList = new List<ActiveDirectoryUser>();
                foreach (var groupSid in groupSidList)
                {
                    var group = activeDirectoryBrowser.GetGroup(groupSid);
                    _log.InfoFormat("Getting users from group Sid: {0}, Name: {1}", groupSid, group.SamAccountName);
                    // Being listed under a group whose account name is Administrators, in any
                    // letter case, marks the user as admin; any other group gives a non-admin
                    // entry.
                    var isAdministratorsGroup =
                        group.SamAccountName.Equals("Administrators", StringComparison.InvariantCultureIgnoreCase);
                    activeDirectoryUserList.AddRange(activeDirectoryBrowser.GetUsers(groupSid)
                        .Select(u => new ActiveDirectoryUser {IsAdministrator = isAdministratorsGroup, User = u}));
                }
                // A double so the progress division below yields a fraction; a user listed under
                // two groups counts twice, and this count is also the total passed to finalStatus.
                total = activeDirectoryUserList.Count;
                if (confirmation != null && !confirmation(activeDirectoryUserList.Count))
                {
                    _log.Info("Confirmation of importing has been refused.");
                    return importedUsers;
                }
                foreach (var user in activeDirectoryUserList)
                {
                    // cancel aliases the caller's variable, so setting it stops the loop before
                    // the next user; users already saved stay saved and finalStatus still runs.
                    if (cancel)
                        break;
                    _log.DebugFormat("Importing LicensedUsers: {0}", user.User.SamAccountName);
                    try
                    {
                        var loginName = user.User.SamAccountName;
                        var ruleArgs = new RuleArgs("LoginName");
                        var valid = CredentialsValidation.CheckLoginNameRule(loginName, ruleArgs);
                        if (!valid)
                        {
                            _log.WarnFormat(
                                "Unable to import LicensedUser from AD for user: {0}. Validation for LoginName failed: {1}",
                                loginName,
                                ruleArgs.Description);
                            continue;
                        }
                        // New logins are saved disabled, with a delegate-supplied password that
                        // must be changed, then added to the dictionary so a later listing of the
                        // same login, for example from a second group, takes the existing-user
                        // branch.
                        if (!loginNamesAlreadyPrestent.ContainsKey(loginName))
                        {
                            var licensedUser = LicensedUser.NewLicensedUser(loginName, user.User.DisplayName,
                                defaultPasswordDelegate(), user.IsAdministrator, licenseType, user.User.Description,
                                null);
                            licensedUser.RequiredPasswordChange = true;
                            licensedUser.UserEnabled = false;
                            licensedUser.Save();
                            successfulImported++;
                            loginNamesAlreadyPrestent.Add(licensedUser.LoginName, licensedUser);
                            importedUsers.Add(licensedUser.UserId);
                        }
                        else
                        {
                            _log.InfoFormat("User with loginName '{0}' is already present in the database.", loginName);
                            var existingUser = loginNamesAlreadyPrestent[loginName];
                            // An existing user is only raised to admin, never lowered; the object
                            // returned by Save replaces the dictionary entry, and a promoted user
                            // is counted and returned like a new one.
                            if (!existingUser.Admin && user.IsAdministrator)
                            {
                                _log.InfoFormat(
                                    "User with loginName '{0}' is not admin but the importing user has admin role. Updating existing user.",
                                    loginName);
                                existingUser.Admin = user.IsAdministrator;
                                loginNamesAlreadyPrestent[loginName] = existingUser.Save();
                                successfulImported++;
                                importedUsers.Add(existingUser.UserId);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one user is logged and the loop moves on to the next.
                        _log.Warn(string.Format("Unable to import LicensedUser from AD for user: {0}",
                            user.User.SamAccountName), e);
                    }
                    if (progress != null)
                    {
                        // With 3 users this gives 33, then 66, then 100, and the callback fires
                        // only when the whole percentage changes; processed advances only while a
                        // progress callback is supplied.
                        var progressReport = (int) (++processed/total*100);
                        if (progressPercentage != progressReport)
                        {
                            progressPercentage = progressReport;
                            _log.DebugFormat("Importing LicensedUsers from AD progress: {0}", progressPercentage);
                            HandleProgress(progressPercentage, progress);
                        }
                    }
                }
            }
            // Successes are reported against every listed AD user, including those skipped or
            // failing.
            HandleStatus(successfulImported, (int) total, finalStatus);
            _log.Info("Importing LicensedUsers into Central Server from AD is done");
            return importedUsers;
        }

        /// <summary>
        /// Expects a header line, then rows of login name, full name, password, description and
        /// admin flag in that order; columns past the fifth are ignored. Returns the IDs of users
        /// created or promoted.
        /// </summary>
        public IEnumerable<Guid> ImportCsv(string fullFileName, Func<string> defaultPasswordDelegate,
            LicensedUser.UserLicenseType licenseType, ref bool cancel, Action<int> progress, Action<int, int> finalStatus)
        {
            _log.InfoFormat("Importing LicensedUsers to the Central Server from csv file: {0}",
                fullFileName);
            var importedUsers = new List<Guid>();
            var successfulImported = 0;
            var total = 0d;
            var progressPercentage = 0;
            long progressCounter = 0;
            var loginNamesAlreadyPresent = new Dictionary<string, LicensedUser>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var currentUser in LicensedUserList.GetLicensedUsers(LicensedUserList.SearchCriteriaEnum.Active))
                loginNamesAlreadyPresent.Add(currentUser.LoginName, currentUser);
            // Encoding.Default is the same encoding ExportCsv writes with.
            using (var streamReader = new StreamReader(fullFileName, Encoding.Default))
            {
                // The first line is taken as a header and not checked; its length still counts
                // toward progress.
                if (!streamReader.EndOfStream)
                    progressCounter += (streamReader.ReadLine()).Length + Environment.NewLine.Length; //skip header
                while (!streamReader.EndOfStream)
                {
                    var rowLine = streamReader.ReadLine();
                    // progressCounter approximates bytes read as characters plus the platform
                    // newline length.
                    progressCounter += rowLine.Length + Environment.NewLine.Length;
                    // Every line after the header is counted, including empty ones and those read
                    // after cancel, since reading continues to the end of the file while cancel
                    // only stops processing.
                    total++;
                    if (!cancel && !string.IsNullOrEmpty(rowLine))
                    {
                        var lineElements = rowLine.Split(',');
                        // The copy used in log messages masks the third column, the password, as
                        // ***.
                        var logLine = string.Join(",", lineElements.Select((element, index) => index == 2 ? "***" : element));
                        try
                        {
                            // Rows with fewer than five fields are logged against the template
                            // text from resources and skipped; this continue also skips the
                            // progress update, which a later row's byte-based percentage includes.
                            if (lineElements.Length < 5)
                            {
                                _log.WarnFormat(
                                    "Unable to import LicensedUser with row line: {0}. It does not match the template '{1}'.",
                                    logLine, Properties.Resources.DWGUICODE_OK0_40);
                                continue;
                            }
                            bool isAdmin;
                            // bool.TryParse accepts true or false in any letter case, so the
                            // True/False written by ExportCsv parses back.
                            if (!bool.TryParse(lineElements[4], out isAdmin))
                            {
                                _log.WarnFormat(
                                    "Unable to import LicensedUser with row line: {0}. 'IsAdmin' attribute cannot be parsed.",
                                    logLine);
                                continue;
                            }
                            var loginName = lineElements[0].Replace(commaEscape, ",");

                            var ruleArgs = new RuleArgs("LoginName");
                            var valid = CredentialsValidation.CheckLoginNameRule(loginName, ruleArgs);
                            if (!valid)
                            {
                                _log.WarnFormat(
                                    "Unable to import LicensedUser from CSV for line: {0}. Validation for LoginName failed: {1}",
                                    logLine,
                                    ruleArgs.Description);
                                continue;
                            }

                            if (!loginNamesAlreadyPresent.ContainsKey(loginName))
                            {
                                // An empty password column, as ExportCsv writes it, makes the user
                                // get the default password and a required change; a supplied
                                // password must pass the password rule and then needs no change.
                                var password = lineElements[2].Replace(commaEscape, ",");
                                if (!string.IsNullOrEmpty(password))
                                {
                                    var ruleArgs1 = new RuleArgs(DefaultPassword);
                                    var passwordIsValid = CredentialsValidation.CheckPasswordRule(password, ruleArgs1);
                                    if (!passwordIsValid)
                                    {
                                        _log.WarnFormat(
                                            "Unable to import LicensedUser with row line: {0}. {1}", logLine,
                                            ruleArgs1.Description);
                                        continue;
                                    }
                                }

                                var licensedUser = LicensedUser.NewLicensedUser(loginName,
                                    lineElements[1].Replace(commaEscape, ","),
                                    string.IsNullOrEmpty(password) ? defaultPasswordDelegate() : password, isAdmin,
                                    licenseType, lineElements[3].Replace(commaEscape, ","), null);
                                licensedUser.RequiredPasswordChange = string.IsNullOrEmpty(password);
                                licensedUser.UserEnabled = false;
                                licensedUser.Save();
                                successfulImported++;
                                // Added so a repeated login later in the file takes the
                                // existing-user branch.
                                loginNamesAlreadyPresent.Add(licensedUser.LoginName, licensedUser);
                                importedUsers.Add(licensedUser.UserId);
                            }
                            else
                            {
                                _log.InfoFormat("User with loginName '{0}' is already present in the database.",
                                    loginName);
                                var existingUser = loginNamesAlreadyPresent[loginName];
                                // As in the AD import, an existing user is only promoted to admin,
                                // never demoted.
                                if (!existingUser.Admin && isAdmin)
                                {
                                    _log.InfoFormat(
                                        "User with loginName '{0}' is not admin but the importing user has admin role. Updating existing user.",
                                        loginName);
                                    existingUser.Admin = isAdmin;
                                    loginNamesAlreadyPresent[loginName] = existingUser.Save();
                                    successfulImported++;
                                    importedUsers.Add(existingUser.UserId);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _log.Warn(string.Format("Unable to import LicensedUser with row line: {0}", logLine), e);
                        }
                        if (progress != null)
                        {
                            // Capped at 100 because the counted length can exceed the byte length,
                            // for example when the file ends lines with one character while
                            // Environment.NewLine has two.
                            var progressReport = Math.Min(100, (int) ((double)progressCounter/streamReader.BaseStream.Length*100d));
                            if (progressPercentage != progressReport)
                            {
                                progressPercentage = progressReport;
                                _log.DebugFormat("Importing LicensedUsers progress: {0}", progressPercentage);
                                HandleProgress(progressPercentage, progress);
                            }
                        }
                    }
                }
            }
            // The total is data lines read, not users imported: 10 rows of which 8 create users
            // report 8 and 10.
            HandleStatus(successfulImported, (int) total, finalStatus);
            _log.Info("Importing LicensedUsers into Central Server from csv file is done");
            return importedUsers;
        }

        /// <summary>
        /// Writes the users fetched with the All criteria, in the column layout ImportCsv reads,
        /// with the password column left empty. An existing file is overwritten; on cancel the
        /// partial file is deleted and finalStatus reports zero successes.
        /// </summary>
        public void ExportCsv(string fullFileName, ref bool cancel, Action<int> progress, Action<int, int> finalStatus)
        {
            _log.InfoFormat("Exporting LicensedUsers into file: {0}", fullFileName);
            var licensedUsers = LicensedUserList.GetLicensedUsers(LicensedUserList.SearchCriteriaEnum.All);
            var successfulImported = 0;
            var processed = 0;
            double total = licensedUsers.Count;
            var progressPercentage = 0;
            using (var streamWriter = new StreamWriter(fullFileName, false, Encoding.Default))
            {
                streamWriter.WriteLine(Properties.Resources.DWGUICODE_OK0_70);
                var rowLine = new StringBuilder();
                foreach (var licensedUser in licensedUsers)
                {
                    if (cancel)
                        break;
                    _log.DebugFormat("Exporting LicensedUsers: {0} {1}", licensedUser.UserId, licensedUser.LoginName);
                    try
                    {
                        rowLine.Clear();
                        // The escape keeps each row at exactly five comma-separated fields; if
                        // LoginName, FullName or Description is null, Replace throws and that user
                        // is logged and skipped.
                        rowLine.Append(licensedUser.LoginName.Replace(",", commaEscape)).Append(",");
                        rowLine.Append(licensedUser.FullName.Replace(",", commaEscape)).Append(",");
                        // Passwords are not exported, so importing this file gives each new user
                        // the default password and a required change.
                        rowLine.Append(",");
                        rowLine.Append(licensedUser.Description.Replace(",", commaEscape)).Append(",");
                        // A bool appends as True or False.
                        rowLine.Append(licensedUser.Admin);
                        streamWriter.WriteLine(rowLine.ToString());
                        successfulImported++;
                    }
                    catch (Exception e)
                    {
                        _log.Warn(string.Format("Unable to export LicensedUser with ID: {0}", licensedUser.UserId),
                            e);
                    }
                    if (progress != null)
                    {
                        var progressReport = (int) (++processed/total*100);
                        if (progressPercentage != progressReport)
                        {
                            progressPercentage = progressReport;
                            _log.DebugFormat("Exporting LicensedUsers progress: {0}", progressPercentage);
                            HandleProgress(progressPercentage, progress);
                        }
                    }
                }
            }
            // Runs after the using block has closed the writer, so the file is no longer held open
            // when it is deleted.
            if (cancel)
            {
                successfulImported = 0;
                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);
            }
            HandleStatus(successfulImported, (int) total, finalStatus);
            _log.Info("Exporting LicensedUsers is done");
        }

        /// <summary>
        /// Handles the progress delegate method.
        /// </summary>
        /// <param name="percentage">Progress percentage.</param>
        /// <param name="progress">Progress delegate.</param>
        private void HandleProgress(int percentage, Action<int> progress)
        {
            // An exception from the caller's callback is logged and swallowed, so it cannot stop
            // an import or export partway.
            try
            {
                if (progress != null)
                    progress(percentage);
            }
            catch (Exception e)
            {
                _log.Error("Exception occured during handling progres delegate method", e);
            }
        }

        /// <summary>
        /// Handles the status.
        /// </summary>
        /// <param name="successfulExported">The successful exported accounts.</param>
        /// <param name="total">The total number of accounts for the exporting.</param>
        /// <param name="status">The status.</param>
        private void HandleStatus(int successfulExported, int total, Action<int, int> status)
        {
            // As with progress, an exception from the status callback is only logged.
            try
            {
                if (status != null)
                    status(successfulExported, total);
            }
            catch (Exception e)
            {
                _log.Error("Exception occured during handling status delegate method", e);
            }
        }

        /// <summary>
        /// Pairs an AD principal with the admin flag taken from the group it was listed under; an
        /// account found through two groups yields two entries.
        /// </summary>
        private class ActiveDirectoryUser
        {
            public UserPrincipal User { get; set; }
            public bool IsAdministrator { get; set; }
        }
    }
}
