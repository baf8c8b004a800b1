using System;
using System.Collections.Generic;

namespace TelneLor.Server.LDAP.Interfaces
{
    /// <summary>
    /// Contract for a driver specialized in operations against an LDAP server.
    /// </summary>
    public interface ILDAPDriver : IDisposable
    {
        /// <summary>
        /// Pagination setting. Set a non-zero value to override the default.
        /// </summary>
        int PageSize { get; set; }

        /// <summary>
        /// Connects to the LDAP server.
        /// </summary>
        void Connect(ILDAPSource source);

        /// <summary>
        /// Closes the connection opened for the given source.
        /// </summary>
        void Disconnect(ILDAPSource source);

        /// <summary>
        /// Receives the server certificate as raw bytes; returning true accepts the certificate.
        /// </summary>
        Func<byte[], bool> ValidateServerCertificateCallback { get; set; }

        /// <summary>
        /// Returns base DNs (Distinguished Names) of the currently configured source.
        /// </summary>
        /// <returns>A collection of DN strings.</returns>
        IEnumerable<string> FetchBaseDNs();

        /// <summary>
        /// Returns an LDAP object matching a given search specification.
        /// </summary>
        T GetObject<T>(ILDAPSource source, LDAPFilter filter) where T : LDAPObject<T>, new();

        /// <summary>
        /// Returns a collection of LDAP objects matching a given search specification.
        /// </summary>
        IEnumerable<T> GetObjects<T>(ILDAPSource source, LDAPFilter filter) where T : LDAPObject<T>, new();
    }
}
