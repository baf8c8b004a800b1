/*
 * Declares directory users, groups and computers as sets of settable string properties; all three
 * share distinguished name, canonical name, description, SID and GUID, while users add an account
 * name and a display name, and groups and computers add a Name.
 */
namespace TelneLor.Server.LDAP
{
    /// <summary>
    /// Contract for LDAP users.
    /// </summary>
    public interface IDirectoryUser
    {
        string DistinguishedName { get; set; }

        /// <summary>
        /// In DirectoryUser this is set only by the canonicalName mapping, so it can stay null.
        /// </summary>
        string CanonicalName { get; set; }

        string SAMAccountName { get; set; }

        string DisplayName { get; set; }

        string Description { get; set; }

        string SID { get; set; }

        string GUID { get; set; }
    }

    /// <summary>
    /// Contract for LDAP groups.
    /// </summary>
    public interface IDirectoryGroup
    {
        string DistinguishedName { get; set; }

        string CanonicalName { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        string SID { get; set; }

        string GUID { get; set; }
    }

    /// <summary>
    /// Contract for LDAP computers.
    /// </summary>
    public interface IDirectoryComputer
    {
        string DistinguishedName { get; set; }

        string CanonicalName { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        string SID { get; set; }

        string GUID { get; set; }
    }
}
