using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// Checks the forms a host can be named by: DNS host name, computer account name, IPv4 and
    /// IPv6 address.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// Dot-separated labels of letters, digits and hyphens, each 1 to 63 characters and not
        /// starting or ending with a hyphen.
        /// </summary>
        private static readonly Regex HostNameRegex = new Regex(
            @"^(?=.{1,255}$)[A-Za-z0-9](?:[A-Za-z0-9-]{0,61}[A-Za-z0-9])?(?:\.[A-Za-z0-9](?:[A-Za-z0-9-]{0,61}[A-Za-z0-9])?)*\.?$",
            RegexOptions.Compiled);

        /// <summary>
        /// A NetBIOS computer name of 1 to 15 characters without the characters Windows forbids in
        /// it, optionally ending with the "$" of its account name.
        /// </summary>
        private static readonly Regex AdComputerSamAccountNameRegex = new Regex(
            @"^[^\\/:*?""<>|,~!@#%^&'(){}.\s$]{1,15}\$?$",
            RegexOptions.Compiled);

        private static readonly Regex IPv4Regex = new Regex(
            @"^(?:(?:25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.){3}(?:25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$",
            RegexOptions.Compiled);

        public static bool ValidateHostName(string value)
        {
            return !string.IsNullOrEmpty(value) && HostNameRegex.IsMatch(value);
        }

        public static bool ValidateAdComputerSamAccountName(string value)
        {
            return !string.IsNullOrEmpty(value) && AdComputerSamAccountNameRegex.IsMatch(value);
        }

        /// <summary>
        /// Only the four-part dotted decimal form counts.
        /// </summary>
        public static bool ValidateIPv4(string value)
        {
            return !string.IsNullOrEmpty(value) && IPv4Regex.IsMatch(value);
        }

        public static bool ValidateIPv6(string value)
        {
            IPAddress address;
            return !string.IsNullOrEmpty(value) && value.Contains(":") &&
                   IPAddress.TryParse(value, out address) && address.AddressFamily == AddressFamily.InterNetworkV6;
        }
    }
}
