namespace TelneLor.Server.LDAP
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Selects which attribute the identity value is matched against in the lookup methods.
    /// </summary>
    public enum DirectoryIdentifier
    {
        /// <summary>
        /// Security identifier
        /// </summary>
        SID,

        /// <summary>
        /// Global unique identifier
        /// </summary>
        GUID,

        /// <summary>
        /// Distinguished name
        /// </summary>
        DistinguishedName
    }

    /// <summary>
    /// Contract for an LDAP provider presenting domain artifacts.
    /// </summary>
    public interface ILDAPProvider : IDisposable
    {
        #region Properties

        /// <summary>
        /// LDAP source to be used in retrieving data.
        /// Changing the source of an already connected instance
        /// automatically triggers disconnection and reconnection.
        /// </summary>
        ILDAPSource Source { get; set; }

        /// <summary>
        /// Pagination setting. Set a non-zero value to override the default.
        /// </summary>
        int PageSize { get; set; }

        /// <summary>
        /// Gets/Sets the server certificate validation callback for the connection as per x509 standard.
        /// Note that this callback is only invoked when the LDAP secure layer is enabled.
        /// </summary>
        Func<byte[], bool> ValidateServerCertificateCallback { set; }

        #endregion

        #region Connections

        /// <summary>
        /// Establishes the connection to LDAP server.
        /// </summary>
        void Connect();

        /// <summary>
        /// DISconnects the LDAP server.
        /// </summary>
        void Disconnect();

        #endregion

        #region Data Retrieval

        /// <summary>
        /// Retrieves base DN values as available on the configured LDAP connection.
        /// </summary>
        IEnumerable<string> FetchBaseDNs();

        /// <summary>
        /// Returns a single object of type T matching the filter.
        /// </summary>
        T GetObject<T>(LDAPFilter filter) where T : LDAPObject<T>, new();

        /// <summary>
        /// Returns every object of type T that matches the filter.
        /// </summary>
        IEnumerable<T> GetObjects<T>(LDAPFilter filter) where T : LDAPObject<T>, new();

        /// <summary>
        /// Retrieves all users in the LDAP source.
        /// </summary>
        IEnumerable<IDirectoryUser> GetUsers();

        /// <summary>
        /// Retrieves all groups in the LDAP source.
        /// </summary>
        IEnumerable<IDirectoryGroup> GetGroups();

        /// <summary>
        /// Retrieves all computers in the LDAP source.
        /// </summary>
        IEnumerable<IDirectoryComputer> GetComputers();

        /// <summary>
        /// Retrieves a user, matching the given identity, in the LDAP source.
        /// </summary>
        IDirectoryUser GetUser(DirectoryIdentifier identifier, string identityValue);

        /// <summary>
        /// Retrieves a group, matching the given identity, in the LDAP source.
        /// </summary>
        IDirectoryGroup GetGroup(DirectoryIdentifier identifier, string identityValue);

        /// <summary>
        /// Retrieves a computer, matching the given identity, in the LDAP source.
        /// </summary>
        IDirectoryComputer GetComputer(DirectoryIdentifier identifier, string identityValue);

        /// <summary>
        /// Retrieves users that is the member of an active directory group
        ///     matching the given identity.
        ///
        /// If a domain group matching the specified identity is not found or
        ///     a user is not found, an empty enumerable is returned.
        /// </summary>
        IEnumerable<IDirectoryUser> GetUsersOf(DirectoryIdentifier identifier, string identityValue);

        /// <summary>
        /// The same overloaded method as <see cref="GetUsersOf(DirectoryIdentifier, string)"/>
        ///
        /// With the parameter of chainSearch, when set to true the search will include
        ///     all the member object on the domain.
        /// </summary>
        IEnumerable<IDirectoryUser> GetUsersOf(DirectoryIdentifier identifier, string identityValue, bool chainSearch);

        /// <summary>
        /// Retrieves groups of a user, matching the given identity, in the LDAP source.
        /// </summary>
        IEnumerable<IDirectoryGroup> GetGroupsOf(DirectoryIdentifier identifier, string identityValue);

        /// <summary>
        /// Retrieves groups of a user, matching the given identity, in the LDAP source.
        ///
        /// If chainSearch parameter is set to true, the search will include all
        ///     the member groups from groups that user is the member with.
        /// </summary>
        IEnumerable<IDirectoryGroup> GetGroupsOf(DirectoryIdentifier identifier, string identityValue, bool chainSearch);

        /// <summary>
        /// Retrieves computers of a user, matching the given identity, in the LDAP source.
        /// </summary>
        IEnumerable<IDirectoryComputer> GetComputersOf(DirectoryIdentifier identifier, string identityValue);

        /// <summary>
        /// Retrieves computers of a user, matching the given identity, in the LDAP source.
        ///
        /// If the chainSearch parameter is set to true, the search will return all the child formed out of the
        ///     distinguished name.
        /// </summary>
        IEnumerable<IDirectoryComputer> GetComputersOf(DirectoryIdentifier identifier, string identityValue, bool chainSearch);

        #endregion
    }
}
