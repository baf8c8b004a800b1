// Stand-in for CSLA .NET's UsernameCriteria: written from this product's callers; not the library's code.
namespace Csla.Security
{
    using System;

    /// <summary>
    /// Criteria carrying a user name and password to an identity's DataPortal_Fetch.
    /// </summary>
    [Serializable]
    public class UsernameCriteria : CriteriaBase<UsernameCriteria>
    {
        /// <summary>
        /// Creates the criteria.
        /// </summary>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        public UsernameCriteria(string username, string password)
        {
            Username = username;
            Password = password;
        }

        /// <summary>Gets the user name.</summary>
        public string Username { get; private set; }

        /// <summary>Gets the password.</summary>
        public string Password { get; private set; }
    }
}
