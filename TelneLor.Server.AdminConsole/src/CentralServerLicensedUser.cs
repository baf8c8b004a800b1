namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// A Central Server user as the users export writes it: the account name and its Windows
    /// domain, which is empty for a product account.
    /// </summary>
    public class CentralServerLicensedUser
    {
        public string Username { get; private set; }

        public string Domain { get; private set; }

        /// <summary>
        /// A login name "DOMAIN\name" gives the domain and the name; any other login name is the
        /// name alone, with an empty domain.
        /// </summary>
        public static CentralServerLicensedUser FromLoginName(string loginName)
        {
            loginName = loginName ?? string.Empty;
            int separator = loginName.LastIndexOf('\\');
            return new CentralServerLicensedUser
            {
                Domain = separator < 0 ? string.Empty : loginName.Substring(0, separator),
                Username = separator < 0 ? loginName : loginName.Substring(separator + 1)
            };
        }
    }
}
