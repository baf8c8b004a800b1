using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// Class allows for browsing Active Directory for different objects.
    /// </summary>
    public class ActiveDirectoryBrowser : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Local SWLogger instance.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Indicate if disposal has been performed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// An instance of Principal Context.
        /// </summary>
        private PrincipalContext principalContext;
        /// <summary>
        /// This group is used as the probe in ValidateCredentials.
        /// </summary>
        public const string AdministratorsGroup = "Administrators";

        #endregion
       
        #region Public fields

        public string TargetComputer { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the instance of <see cref="ActiveDirectoryBrowser"/> class.
        /// </summary>
        public ActiveDirectoryBrowser() : this(null) { }

        /// <summary>
        /// Initializes the instance of <see cref="ActiveDirectoryBrowser"/> class.
        /// </summary>
        public ActiveDirectoryBrowser(string targetComputer)
            : this(targetComputer, null, null) { }

        /// <summary>
        /// Initializes the instance of <see cref="ActiveDirectoryBrowser"/> class.
        /// </summary>
        public ActiveDirectoryBrowser(string targetComputer, string userName, Func<string> passwordDelegate)
        {
            _log.InfoFormat("ActiveDirectoryBrowser object is creating with parameters targetComputer: {0}, userName: {1}", targetComputer, userName);

            if (string.IsNullOrEmpty(targetComputer))
                targetComputer = null;

            if (string.IsNullOrEmpty(userName))
                userName = null;

            // Missing or "localhost" targets resolve to the local machine name, so TargetComputer
            // always holds a concrete host name.
            if (string.IsNullOrEmpty(targetComputer) || targetComputer.Equals("localhost", StringComparison.InvariantCultureIgnoreCase))
                TargetComputer = Environment.MachineName;
            else
            {
                IPAddress ip = null;
                if (IPAddress.TryParse(targetComputer, out ip))
                {
                    try
                    {
                        // get hostname by ip address 
                        var hostEntry = Dns.GetHostEntry(ip);
                        var hostname = hostEntry.HostName;
                        // Only the first DNS label is kept, for example "srv01.a.b" becomes
                        // "srv01".
                        TargetComputer = hostname.Split('.')[0];
                    }
                    catch (Exception e)
                    {
                        _log.Warn(string.Format("Exception occured during translation IP Address '{0}' into the HostName", targetComputer), e);
                        // If reverse lookup fails, the raw IP text is used as the target.
                        TargetComputer = targetComputer;
                    }
                }
                else
                    TargetComputer = targetComputer.Split('.')[0];
            }

            // The password delegate is invoked once, here. An empty result counts as no password,
            // so with no user name the context runs under the current process identity.
            var password = passwordDelegate == null ? null : passwordDelegate();
            if (string.IsNullOrEmpty(password))
                password = null;

            try
            {
                // A domain context is tried first. PrincipalServerDownException means no domain
                // controller answered, so the same host and credentials are reused against the
                // machine's local accounts.
                principalContext = new PrincipalContext(ContextType.Domain, TargetComputer, userName, password);
            }
            catch (PrincipalServerDownException)
            {
                _log.InfoFormat("Computer '{0}' is not a Domain Controller and also does not belong to any Domain Controller. Using local context only.", targetComputer);
                principalContext = new PrincipalContext(ContextType.Machine, TargetComputer, userName, password);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Credentials are judged only by whether the lookup throws. A lookup that finds no
        /// Administrators group still returns true.
        /// </summary>
        public bool ValidateCredentials()
        {
            try
            {
                var group = GroupPrincipal.FindByIdentity(principalContext, IdentityType.SamAccountName, AdministratorsGroup);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string GetUserName(string domain, string userName)
        {
            // The domain is upper-cased, for example ("corp", "jdoe") gives "CORP\jdoe". An empty
            // domain returns the bare user name.
            return !string.IsNullOrEmpty(domain) ? string.Format(@"{0}\{1}", domain.ToUpperInvariant(), userName) : userName;
        }

        /// <summary>
        /// Makes fully qualified user name from a distinguished name and user name.
        /// </summary>
        public string GetFQUserName(string distinguishedName, string userName)
        {
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentException("Parameter 'userName' has to be set.");

            // Without a distinguished name, the target computer serves as the domain part.
            if (string.IsNullOrEmpty(distinguishedName))
                return GetUserName(TargetComputer, userName);

            var lowerCaseDn = distinguishedName.ToLowerInvariant().Replace("dc=local", string.Empty);
            var splitted = lowerCaseDn.Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var domains = from s in splitted
                          where s.StartsWith("dc=", StringComparison.InvariantCultureIgnoreCase)
                          select s.Replace("dc=", string.Empty);

            var first = domains.FirstOrDefault();
            return !String.IsNullOrEmpty(first) ? 
                GetUserName(first, userName) : 
                GetUserName(TargetComputer, userName);
        }

        /// <summary>
        /// Enumerates all groups from the current <see cref="PrincipalContext"/>.
        /// </summary>
        /// <returns>An enumerable of <see cref="GroupPrincipal"/>.</returns>
        public IEnumerable<GroupPrincipal> GetGroups()
        {
            _log.Info("Getting all groups from the current context.");
            // This is an iterator, so the search runs only when the caller enumerates it. The "*"
            // name matches every group. The searcher is disposed when enumeration ends, and the
            // browser must stay undisposed until then.
            using(var groupPrincipal = new GroupPrincipal(principalContext, "*"))
            using(var principalSearcher = new PrincipalSearcher(groupPrincipal))
            {
                foreach (GroupPrincipal result in principalSearcher.FindAll())
                    yield return result;
            }
        }

        /// <summary>
        /// Finds and returns the group principal by group Sid.
        /// </summary>
        public GroupPrincipal GetGroup(string groupSid)
        {
            if (string.IsNullOrEmpty(groupSid))
                throw new ArgumentException("Parameter 'groupSid' has to be set.");

            return GroupPrincipal.FindByIdentity(principalContext, IdentityType.Sid, groupSid);
        }

        /// <summary>
        /// Gets all users from the given group.
        /// </summary>
        public IEnumerable<UserPrincipal> GetUsers(string groupSid)
        {
            _log.InfoFormat("Getting all users of the group SID '{0}' from the current context.", groupSid);

            if (string.IsNullOrEmpty(groupSid))
                throw new ArgumentException("Parameter 'groupSid' has to be set.");

            var users = new List<UserPrincipal>();
            // Only the group itself is disposed here. The returned principals are left to the
            // caller.
            using(GroupPrincipal g = GroupPrincipal.FindByIdentity(principalContext, IdentityType.Sid, groupSid))
            {
                if (g != null)
                {
                    // MoveNext sits inside the try so that a member that cannot be resolved raises
                    // PrincipalOperationException, is logged and skipped, and enumeration carries
                    // on with the next member.
                    IEnumerator<Principal> members = g.Members.GetEnumerator();
                    while (true)
                    {
                        try
                        {
                            if (!members.MoveNext())
                                break;

                            var principal = members.Current;
                            if (principal is UserPrincipal)
                                users.Add(principal as UserPrincipal);
                            else if (principal is GroupPrincipal)
                                users.AddRange(GetUsers(principal.Sid.ToString()));
                        }
                        catch (PrincipalOperationException ex)
                        {
                            _log.Warn(string.Format("Exception occured during enumerating users of the group '{0}'. The user is skipped.", groupSid), ex);
                        }
                    }
                }
            }

            // A user reachable through several nested groups appears more than once. Duplicates
            // are collapsed by SID, keeping the first.
            return users.GroupBy(u => u.Sid).Select(g => g.First());
        }

		/// <summary>
        /// Gets all computers from the given group.
        /// </summary>
        public IEnumerable<ComputerPrincipal> GetComputers(string groupSid)
        {
            _log.InfoFormat("Getting all computers of the group SID '{0}' from the current context.", groupSid);

            if (string.IsNullOrEmpty(groupSid))
                throw new ArgumentException("Parameter 'groupSid' has to be set.");

            var users = new List<ComputerPrincipal>();

            // Get the comptuers in the group
            using (GroupPrincipal g = GroupPrincipal.FindByIdentity(principalContext, IdentityType.Sid, groupSid))
            {
                if (g != null)
                {
                    IEnumerator<Principal> members = g.Members.GetEnumerator();
                    while (true)
                    {
                        try
                        {
                            if (!members.MoveNext())
                                break;

                            var principal = members.Current;
                            if (principal is ComputerPrincipal)
                                users.Add(principal as ComputerPrincipal);
                            else if (principal is GroupPrincipal)
                                users.AddRange(GetComputers(principal.Sid.ToString()));
                        }
                        catch (PrincipalOperationException ex)
                        {
                            _log.Warn(string.Format("Exception occured during enumerating computers of the group '{0}'. The user is skipped.", groupSid), ex);
                        }
                    }
                }
            }

            // Computers reached through several nested groups are collapsed by SID, keeping the
            // first.
            return users.GroupBy(u => u.Sid).Select(g => g.First());
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Declaring the destructor
        /// </summary>
        ~ActiveDirectoryBrowser()
        {
            // Passing false keeps the finalizer from touching principalContext.
            this.Dispose(false);
        }

        /// <summary>
        /// Releases the resources held by the object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is unnecessary once disposal has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs disposal of the object
        /// </summary>
        /// <param name="disposing">Indicates if the object should dispose managed objects in hte finalizer</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!this.disposed)
            {
                //if called from the destructor then this value is false
                if (disposing)
                {
                    //dispose only managed resources Managed resources are those have the Dispose method,
                    //meaning they implement the IDisposable interface Unmanaged
                    //resources are any handles to external resources that will not get
                    //cleaned up by the destructor

                    //check if managed objects are not null, if so, dispose them before dropping
                    if (this.principalContext != null)
                        this.principalContext.Dispose();
                }
                this.disposed = true;
            }
        }

        #endregion
    }
}
