/*
 * Searches an LDAP directory through System.DirectoryServices and maps each hit onto a typed
 * LDAPObject. Connect builds one DirectoryEntry from an ILDAPSource and binds it so bad
 * credentials or an unreachable server surface early. GetObject and GetObjects then search from
 * that same entry, so Connect must run first. Each search wraps the caller's filter with the
 * type's objectClass and objectCategory, then turns the results into objects through
 * LDAPObjectFactory. Credential and server-down COM errors are rethrown as resolved LDAP
 * exceptions with INVALID_CREDENTIALS or SERVER_DOWN.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP.Filtering;
using TelneLor.Server.LDAP.Interfaces;
using TelneLor.Support.Contract.Constants;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;

namespace TelneLor.Server.LDAP
{
    public class LDAPSearcherDriver : ILDAPDriver, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Search root shared by every query on this instance; it is replaced on each Connect and
        /// stays null until the first one.
        /// </summary>
        private DirectoryEntry directoryEntryContext;
        /// <summary>
        /// Static, so all driver instances write to the same logger.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();
        #endregion

        #region Properties
        /// <summary>
        /// Copied into each DirectorySearcher; 0 means an unpaged search capped by the server's
        /// size limit, while a positive value turns on paging so all matches come back.
        /// </summary>
        public int PageSize { get; set; }

        public Func<byte[], bool> ValidateServerCertificateCallback
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        #endregion

        #region Methods
        public void Connect(ILDAPSource source)
        {
            try
            {
                SetConnection(source);

                // DirectoryEntry binds lazily; reading NativeObject forces the bind now, so wrong
                // credentials or a dead server throw here rather than in the first search.
                var value = directoryEntryContext.NativeObject;
            }
            catch (DirectoryServicesCOMException coex)
            {
                // DirectoryServicesCOMException derives from COMException, so this catch has to
                // come before the next one. Only the credential failure is recognised, by a
                // case-insensitive match on its message, and anything else is rethrown unchanged.
                if (coex.Message.IndexOf("user name or password is incorrect", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw LDAPExceptionResolver.Instance.ResolveThrow(coex, LDAPResultCode.INVALID_CREDENTIALS);
                else throw;
            }
            catch (System.Runtime.InteropServices.COMException coex)
            {
                if (coex.Message.IndexOf("server is not operational", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw LDAPExceptionResolver.Instance.ResolveThrow(coex, LDAPResultCode.SERVER_DOWN);
                else throw;
            }
            catch (Exception ex)
            {
                // An exception thrown from one of the COM catches above does not reach this catch,
                // so only other errors are logged here; `throw;` keeps the original stack trace.
                _log.Warn("Exception occured during connection preparation.", ex);
                throw;
            }
        }

        #region Utility Methods for Connect
        private void SetConnection(ILDAPSource source)
        {
            try
            {
                // Each call starts a new entry, so settings from an earlier source do not carry
                // over.
                this.directoryEntryContext = new DirectoryEntry();

                string protocol = "LDAP";
                
                if(string.IsNullOrEmpty(source.Host))
                {
                    // The computer's domain name is written back into the caller's source, so
                    // later users of that source see the filled-in host.
                    source.Host = Domain.GetComputerDomain().Name;
                }
                this.directoryEntryContext.Path = $"{protocol}://{source.Host}:{source.Port}{(string.IsNullOrEmpty(source.BaseDN) ? string.Empty : "/")}{source.BaseDN}";

                // With no username, no credentials are set and the bind runs as the current
                // process identity.
                if (!string.IsNullOrEmpty(source.Username))
                {
                    this.directoryEntryContext.Username = source.Username;
                    // DirectoryEntry.Password takes a plain string, so the source password goes
                    // through ConvertToUnsecureString first.
                    this.directoryEntryContext.Password = source.Password.ConvertToUnsecureString();
                }

                // Basic maps to AuthenticationTypes.None, a simple bind, and Negotiate keeps
                // whatever value the new DirectoryEntry started with.
                switch (source.AuthenticationType)
                {
                    case LDAPAuthenticationType.Anonymous:
                        this.directoryEntryContext.AuthenticationType = AuthenticationTypes.Anonymous;
                        break;
                    case LDAPAuthenticationType.Basic:
                        this.directoryEntryContext.AuthenticationType = AuthenticationTypes.None;
                        break;
                    case LDAPAuthenticationType.Negotiate:
                        break;
                }

                // This switch runs after the one above, so for LDAPS it replaces the chosen
                // authentication type with Secure | Encryption.
                switch (source.SecurityLayerType)
                {
                    case LDAPSecurityLayerType.LDAPS:
                        this.directoryEntryContext.AuthenticationType = AuthenticationTypes.Secure | AuthenticationTypes.Encryption;
                        break;
                    case LDAPSecurityLayerType.StartTLS:
                        throw new NotImplementedException();
                    case LDAPSecurityLayerType.None:
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Exception occured during connection preparation.", ex);
                throw;
            }
        }
        #endregion

        public void Disconnect(ILDAPSource source)
        {
        }

        public IEnumerable<string> FetchBaseDNs()
        {
            throw new NotImplementedException();
        }

        public T GetObject<T>(ILDAPSource source, LDAPFilter filter = null) where T : LDAPObject<T>, new()
        {
            if (filter == null)
                filter = LDAPFilter.Empty;

            filter = SetObjectFilters<T>(filter);
            _log.InfoFormat("Searching one {0} object with filter: {1}.", typeof(T).Name, filter);
            try
            {
                // The search root is the entry from the latest Connect, not the source argument.
                // Only the attributes named by PropertyBindable<T>.GetSourceProperties are
                // requested.
                using (var searcher = new DirectorySearcher(this.directoryEntryContext, filter.FilterString, PropertyBindable<T>.GetSourceProperties().ToArray()))
                {
                    searcher.CacheResults = false;
                    searcher.PageSize = PageSize;
                    searcher.SearchScope = SearchScope.Subtree;
                    // Follows referrals to other servers, so matches held outside the bound server
                    // can still be returned.
                    searcher.ReferralChasing = ReferralChasingOption.All;
                    // FindOne gives the first match or null; with no match the method returns null
                    // rather than throwing.
                    SearchResult result = searcher.FindOne();
                    if (result != null)
                        return LDAPObjectFactory.Create<T>(result.Properties);
                    else
                        return null;
                }
            }
            catch (DirectoryServicesCOMException coex)
            {
                if (coex.Message.IndexOf("user name or password is incorrect", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw LDAPExceptionResolver.Instance.ResolveThrow(coex, LDAPResultCode.INVALID_CREDENTIALS);
                else throw;
            }
            catch (System.Runtime.InteropServices.COMException coex)
            {
                if (coex.Message.IndexOf("server is not operational", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw LDAPExceptionResolver.Instance.ResolveThrow(coex, LDAPResultCode.SERVER_DOWN);
                else throw;
            }
            catch (Exception ex)
            {
                _log.Warn("Exception occured during connection preparation.", ex);
                throw;
            }
        }

        public IEnumerable<T> GetObjects<T>(ILDAPSource source, LDAPFilter filter = null) where T : LDAPObject<T>, new()
        {
            if (filter == null)
                filter = LDAPFilter.Empty;

            filter = SetObjectFilters<T>(filter);
            _log.InfoFormat("Searching all {0} objects with filter: {1}.", typeof(T).Name, filter);
            SearchResultCollection results = null;
            try
            {
                using (var searcher = new DirectorySearcher(this.directoryEntryContext, filter.FilterString, PropertyBindable<T>.GetSourceProperties().ToArray()))
                {
                    searcher.CacheResults = false;
                    searcher.PageSize = PageSize;
                    searcher.SearchScope = SearchScope.Subtree;
                    searcher.ReferralChasing = ReferralChasingOption.All;
                    IEnumerable<T> objs = null;
                    using (results = searcher.FindAll())
                    {
                        // ToList runs the mapping while the collection is still open; a lazy query
                        // here would be enumerated only after the using block had disposed the
                        // results.
                        objs = results.OfType<SearchResult>().Select(obj => LDAPObjectFactory.Create<T>(obj.Properties)).ToList();
                    }
                    return objs;
                }
            }
            catch (DirectoryServicesCOMException coex)
            {
                if (coex.Message.IndexOf("user name or password is incorrect", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw LDAPExceptionResolver.Instance.ResolveThrow(coex, LDAPResultCode.INVALID_CREDENTIALS);
                else throw;
            }
            catch (System.Runtime.InteropServices.COMException coex)
            {
                if (coex.Message.IndexOf("server is not operational", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw LDAPExceptionResolver.Instance.ResolveThrow(coex, LDAPResultCode.SERVER_DOWN);
                else throw;
            }
            catch (Exception ex)
            {
                _log.Warn("Exception occured during connection preparation.", ex);
                throw;
            }
        }

        #region Utility methods

        /// <summary>
        /// Puts the type restriction in front of the caller's filter with AND. With ObjectClassName
        /// "user" and an empty ObjectCategoryName, the AND node gets one objectClass child. If both
        /// names are empty, the caller's filter comes back unchanged.
        /// </summary>
        private LDAPFilter SetObjectFilters<T>(LDAPFilter filter) where T : LDAPObject<T>, new()
        {
            var searchtypeFilter = new LogicNode(LogicalOperator.AND);
            if (!string.IsNullOrEmpty(LDAPObject<T>.ObjectClassName))
                searchtypeFilter.AddChild(new ValueNode("objectClass", LogicalOperator.EQUAL, LDAPObject<T>.ObjectClassName));
            if (!string.IsNullOrEmpty(LDAPObject<T>.ObjectCategoryName))
                searchtypeFilter.AddChild(new ValueNode("objectCategory", LogicalOperator.EQUAL, LDAPObject<T>.ObjectCategoryName));
            if (searchtypeFilter.Childrens.Count == 0)
                return filter;

            // The caller's filter, possibly LDAPFilter.Empty, is added after the type node in a
            // new filter, so the original object is not modified.
            LDAPFilter combinedFilter = new LDAPFilter(searchtypeFilter);
            combinedFilter.Add(filter);
            return combinedFilter;
        }
        #endregion
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Read by Dispose(bool) to skip repeated calls.
        /// </summary>
        private bool disposed = false; // To detect redundant calls

        public void Dispose()
        {
            Dispose(true);
            // Once disposed explicitly, the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool managed)
        {
            if (!disposed)
            {
            }
        }
        ~LDAPSearcherDriver()
        {
            // From the finalizer only unmanaged cleanup may run, hence false.
            Dispose(false);
        }
        #endregion
    }
}
