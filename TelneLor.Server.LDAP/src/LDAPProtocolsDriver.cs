/*
 * Runs directory searches over System.DirectoryServices.Protocols for one ILDAPSource at a time.
 * Connect builds a fresh LdapConnection from the source's host, port, credentials, authentication
 * type and security layer, then binds. If the source has no BaseDN, Connect fills it from the
 * RootDSE. GetObjects and GetObject then run paged subtree searches under that BaseDN, narrowed to
 * the requested object type, and turn each entry into an LDAPObject through LDAPObjectFactory.
 * Every operation shares the connection field, so Connect must come first, and Disconnect or
 * Dispose release it. LdapException failures are passed through LDAPExceptionResolver before being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP.Filtering;
using TelneLor.Server.LDAP.Interfaces;
using System.Security.Cryptography.X509Certificates;

namespace TelneLor.Server.LDAP
{
    public class LDAPProtocolsDriver : ILDAPDriver
    {
        /// <summary>
        /// One logger shared by all instances; it records each search filter and the warnings
        /// logged before exceptions are rethrown.
        /// </summary>
        static readonly ISWLogger _log = new Common.SWLogger();

        /// <summary>
        /// Sent as the session's LDAP protocol version each time a connection is set up.
        /// </summary>
        private readonly ushort protocolVersion = 3;

        /// <summary>
        /// Replaced on every Connect and set to null by Disconnect. Search methods use it without a
        /// null check, so they need a successful Connect first.
        /// </summary>
        private LdapConnection connection = null;
        private bool disposed = false;

        private bool connected = false;

        /// <summary>
        /// Page size sent in the paged-results control of each GetObjects search; LDAPProvider sets
        /// it to 1000.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Consulted only when SecurityHelper rejects the server certificate; it receives the
        /// certificate's raw bytes and returns true to accept it.
        /// </summary>
        public Func<byte[], bool> ValidateServerCertificateCallback { get; set; }

        #region Operations

        /// <summary>
        /// Order matters: the connection is configured first, StartTLS runs next, and Bind comes
        /// last so the credentials go over the secured channel.
        /// </summary>
        public void Connect (ILDAPSource source)
        {
            try
            {
                if (connected)
                    Disconnect(source);

                SetConnection(source);

                if (source.SecurityLayerType == LDAPSecurityLayerType.StartTLS)
                    connection.SessionOptions.StartTransportLayerSecurity(null);

                // AutoBind is off, so this explicit Bind is the step that authenticates with the
                // source's credentials.
                connection.Bind();

                // Set BaseDN if not set
                if (string.IsNullOrEmpty(source.BaseDN))
                {
                    // FetchBaseDNs is lazy, so only the RootDSE search and its first
                    // rootDomainNamingContext value are read. That value is written back into the
                    // source and used by later searches.
                    string baseDN = FetchBaseDNs().FirstOrDefault();
                    if (string.IsNullOrEmpty(baseDN))
                        throw new LDAPException(
                            "Source does not provided baseDN and search on RootDSE failed. Try to specify baseDN in source.");
                    else
                        source.BaseDN = baseDN;
                }
            }
            catch (LdapException ex)
            {
                // Only LdapException is translated here; other exception types propagate as
                // thrown.
                throw LDAPExceptionResolver.Instance.ResolveThrow(ex);
            }
        }

        /// <summary>
        /// Creates the connection without sending anything. The identifier and credentials come
        /// from the source, and all session options are set before the first request.
        /// </summary>
        private void SetConnection (ILDAPSource source)
        {
            try
            {
                LdapDirectoryIdentifier identifier = new LdapDirectoryIdentifier(source.Host, source.Port);
                NetworkCredential credential = new NetworkCredential(source.Username, source.Password);
                connection = new LdapConnection(identifier, credential);

                // Authentication types other than the three listed leave the LdapConnection
                // default in place.
                switch (source.AuthenticationType)
                {
                    case LDAPAuthenticationType.Anonymous:
                        connection.AuthType = AuthType.Anonymous;
                        break;
                    case LDAPAuthenticationType.Basic:
                        connection.AuthType = AuthType.Basic;
                        break;
                    case LDAPAuthenticationType.Negotiate:
                        connection.AuthType = AuthType.Negotiate;
                        break;
                }

                // Only LDAPS changes anything here; StartTLS is started later in Connect, after
                // these options are set.
                switch (source.SecurityLayerType)
                {
                    case LDAPSecurityLayerType.LDAPS:
                        connection.SessionOptions.SecureSocketLayer = true;
                        break;
                }

                // The handler either returns true or throws, because ValidateServerCertificate
                // never returns false.
                connection.SessionOptions.VerifyServerCertificate +=
                    (conn, cert) => ValidateServerCertificate(cert);

                connection.AutoBind = false;

                // default is TRUE only for Windows 2008 & 2008 R2
                connection.SessionOptions.TcpKeepAlive = true;

                // default is 3 for all AD servers
                connection.SessionOptions.ProtocolVersion = protocolVersion;

                #region follow referrals

                // Default is (All)
                // Other possible: External, None
                connection.SessionOptions.ReferralChasing = ReferralChasingOptions.All;

                #endregion
            }
            catch (LdapException lde)
            {                
                // The translated exception is logged and thrown in place of the LdapException.
                var newException = LDAPExceptionResolver.Instance.ResolveThrow(lde);
                _log.Warn("Exception occured during connection preparation.", newException);
                throw newException;
            }
            catch (Exception ex)
            {
                _log.Warn("Exception occured during connection preparation.", ex);
                // Other failures are logged and rethrown unchanged, keeping their stack trace.
                throw;
            }
        }

        /// <summary>
        /// Needs a connection from a prior Connect, since the field is used without a null check.
        /// TLS is stopped only when the source uses StartTLS, and failures there are swallowed so
        /// the connection is still disposed.
        /// </summary>
        public void Disconnect (ILDAPSource source)
        {
            if (source.SecurityLayerType == LDAPSecurityLayerType.StartTLS)
                try
                {
                    connection.SessionOptions.StopTransportLayerSecurity();
                }
                catch (TlsOperationException) // Ignored 'not connected' original exception type is also (protected) TlsOperationException
                {
                }
                catch (Exception ex)
                {
                    _log.Warn("Exception occured during disconnection.", ex);
                }
            // Setting the field to null makes a later Dispose skip it, so the connection is not
            // disposed twice.
            connection.Dispose();
            connection = null;
        }

        /// <summary>
        /// Tries SecurityHelper's check first, then the optional callback with the certificate's
        /// raw data. If neither accepts, rejection is signalled by throwing
        /// LDAPServerInvalidCertificateException rather than by returning false.
        /// </summary>
        private bool ValidateServerCertificate (X509Certificate cert)
        {
            if (SecurityHelper.ValidateX509Certificate(cert))
                return true;

            if (ValidateServerCertificateCallback != null &&
                ValidateServerCertificateCallback(cert.GetRawCertData()))
                return true;

            throw new LDAPServerInvalidCertificateException(cert);
        }

        #endregion Operations

        #region Search Methods

        /// <summary>
        /// Returns the first matching object, or null when the search yields none. Any and First
        /// each enumerate the lazy GetObjects sequence from its start, so each one begins its own
        /// paged search.
        /// </summary>
        public T GetObject<T>(ILDAPSource source, LDAPFilter filter) where T : Objects.LDAPObject<T>, new()
        {
            IEnumerable<T> results = GetObjects<T>(source, filter);
            if (results.Any())
                return results.First();
            else
                return null;
        }

        /// <summary>
        /// An iterator: no request is sent until the caller enumerates, and failures are thrown
        /// from MoveNext rather than from this call. Each page is requested only after the previous
        /// page's entries have been consumed.
        /// </summary>
        public IEnumerable<T> GetObjects<T>(ILDAPSource source, LDAPFilter filter) where T : Objects.LDAPObject<T>, new()
        {
            // A null filter becomes LDAPFilter.Empty so that SetObjectFilters always has a filter
            // to combine with.
            if (filter == null)
                filter = LDAPFilter.Empty;

            // Set default filters to get Object specific response only
            filter = SetObjectFilters<T>(filter);

            _log.InfoFormat("Searching all {0} objects with filter: {1}.", typeof(T).Name, filter);

            // Subtree search under the source's BaseDN that asks only for the attribute names
            // returned by PropertyBindable<T>.GetSourceProperties.
            SearchRequest request = new SearchRequest(
                source.BaseDN,
                filter.FilterString,
                SearchScope.Subtree,
                Objects.PropertyBindable<T>.GetSourceProperties().ToArray());
                
            SearchResponse res = null;

            // Setup paging
            PageResultRequestControl pageRequest = new PageResultRequestControl(PageSize);
            PageResultResponseControl pageResponse = null;
            // The same control object stays attached to the request, so updating its Cookie below
            // is what asks the server for the next page.
            request.Controls.Add(pageRequest);

            while (true)
            {
                try
                {
                    res = (SearchResponse)connection.SendRequest(request);
                }
                catch (LdapException ex)
                {
                    var newException = LDAPExceptionResolver.Instance.ResolveThrow(ex);
                    _log.Warn(string.Format("Exception occured during paged search with filter: '{0}'.", filter), newException);
                    throw newException;
                }
                catch (Exception ex)
                {
                    _log.Warn(string.Format("Exception occured during paged search with filter: '{0}'.", filter), ex);
                    throw;
                }

                // Convert values
                foreach (SearchResultEntry entry in res.Entries)
                    yield return LDAPObjectFactory.Create<T>(entry.Attributes);
                
                // Stop The Paging
                if (!(res.Controls.Length > 0 && res.Controls[0] is PageResultResponseControl))
                {
                    // This is raised after the current page's entries were already yielded,
                    // because the loop needs the response control's cookie to continue.
                    var newException = new LDAPException(
                        "Server did not return PageResultResponseControl object as expected.");
                    _log.Warn(string.Format("Exception occured during paged search with filter: '{0}'.", filter), newException);
                    throw newException;
                }

                pageResponse = (PageResultResponseControl)res.Controls[0];
                // An empty cookie marks the last page. Example: with a server returning full
                // pages, 2,500 matches at PageSize 1000 arrive as 1000, 1000 and 500 entries, and
                // only the third response has an empty cookie.
                if (pageResponse.Cookie.Length == 0)
                    break;
                pageRequest.Cookie = pageResponse.Cookie;                
            }
        }

        /// <summary>
        /// Prepends equality tests on objectClass and objectCategory taken from T's static names,
        /// leaving out any name that is null or empty. When both are left out, the filter is
        /// returned unchanged. Otherwise a new filter rooted at the AND node is built and the
        /// caller's filter is added to it; how Add merges them is up to LDAPFilter.
        /// </summary>
        private LDAPFilter SetObjectFilters<T>(LDAPFilter filter) where T : Objects.LDAPObject<T>, new()
        {
            LogicNode objectNode = new LogicNode(LogicalOperator.AND);   // objectClass=user && ...
            if (!string.IsNullOrEmpty(Objects.LDAPObject<T>.ObjectClassName))
                objectNode.AddChild(new ValueNode(
                    "objectClass",
                    LogicalOperator.EQUAL,
                    Objects.LDAPObject<T>.ObjectClassName));
            if (!string.IsNullOrEmpty(Objects.LDAPObject<T>.ObjectCategoryName))
                objectNode.AddChild(new ValueNode(
                    "objectCategory",
                    LogicalOperator.EQUAL,
                    Objects.LDAPObject<T>.ObjectCategoryName));

            if (objectNode.Childrens.Count == 0)
                return filter;

            LDAPFilter newFilter = new LDAPFilter(objectNode);
            newFilter.Add(filter);

            return newFilter;
        }

        /// <summary>
        /// Lazily yields every rootDomainNamingContext value of the RootDSE entries. Byte-array
        /// values are decoded as UTF-8, and values of other types are skipped.
        /// </summary>
        public IEnumerable<string> FetchBaseDNs ()
        {
            foreach (SearchResultEntry rootItem in SearchRootDSE())
            {
                if (rootItem.Attributes.Contains("rootDomainNamingContext"))
                {
                    DirectoryAttribute nc = rootItem.Attributes["rootDomainNamingContext"];
                    foreach (object val in nc)
                        if (val is string)
                            yield return val as string;
                        else if (val is byte[])
                            yield return System.Text.UTF8Encoding.UTF8.GetString(val as byte[]);
                }
            }
        }

        private SearchResultEntryCollection SearchRootDSE()
        {
            // (objectClass=*) matches any entry, so this base-scope search returns only the root
            // entry itself.
            SearchRequest request = new SearchRequest(
                null, // for RootDSE
                "(objectClass=*)",
                SearchScope.Base,
                null); // base LDAP_SCOPE_BASE

            SearchResponse res;
            try
            {
                res = (SearchResponse) connection.SendRequest(request);
            }
            catch (LdapException ex)
            {
                // The hint about baseDN is logged because Connect falls back to this search when
                // the source has none.
                var newException = LDAPExceptionResolver.Instance.ResolveThrow(ex);
                _log.Warn("Exception occured during rootDSE search. Try set baseDN on source.", newException);
                throw newException;
            }
            return res.Entries;
        }
        #endregion Search Methods

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the connection only on the managed path. The finalizer passes false, so a
        /// connection that was never disposed is not released from there.
        /// </summary>
        protected virtual void Dispose(bool managed)
        {
            if (!disposed)
            {
                if (managed)
                    if (connection != null)
                        connection.Dispose();
            }
        }

        ~LDAPProtocolsDriver()
        {
            Dispose(false);
        }

        #endregion
    }
}
