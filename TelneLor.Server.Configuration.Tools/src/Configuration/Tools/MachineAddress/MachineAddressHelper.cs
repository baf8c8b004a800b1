/*
 * Finds the local machine's host name and an IPv4 address for it by three separate routes. One
 * takes the first IPv4 unicast address of the first network interface that has one. Another
 * resolves the machine's own host name through DNS. The third downloads a public "what is my IP"
 * page and parses its title. The host-name and DNS methods log any exception and return an empty
 * string; the web route returns null when no address is matched.
 */
using TelneLor.Server.Interfaces;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace TelneLor.Server.Configuration.Tools.MachineAddress
{
    public static class MachineAddressHelper
    {
        /// <summary>
        /// Returns an empty string when Dns.GetHostName throws; GetExtenralIpAddressViaDns then
        /// logs that as a missing host name.
        /// </summary>
        public static string GetHostName(ISWLogger logger)
        {
            string hostName = string.Empty;

            try
            {
                hostName = System.Net.Dns.GetHostName();
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("MachineAddressHelper: Could not load dns hostname. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
            }

            return hostName;
        }

        /// <summary>
        /// Gets the external ip address by whatismyip.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <returns>External ip address, taken from http://www.whatismyip.com web site.</returns>
        public static string GetExternalIpAddressByWhatIsMyIp(ISWLogger logger)
        {
            string ipAddress = null;
            string url = "http://whatismyip.com";
            // The variable-length lookbehind, supported by .NET regex, requires "<TITLE>"
            // somewhere earlier in the page. The match is four dot-separated digit runs placed
            // immediately before "</TITLE>", compared case-sensitively.
            string pattern = @"(?<=<TITLE>.*)\d*\.\d*\.\d*\.\d*(?=</TITLE>)";

            using (WebClient client = new WebClient())
            {
                UTF8Encoding utf8 = new UTF8Encoding();
                string html = string.Empty;
                try
                {
                    // The response bytes are decoded as UTF-8 whatever charset the server
                    // declares. On WebException, html stays empty, the match fails and null is
                    // returned; other exception types are not caught here.
                    html = utf8.GetString(client.DownloadData(url));
                }
                catch (System.Net.WebException ex)
                {
                    logger.ErrorFormat("MachineAddressHelper: Could not load external ip address via whatismyip. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                }

                Regex rx = new Regex(pattern);
                Match m = rx.Match(html);
                if (m.Success)
                {
                    ipAddress = m.Value;
                }
            }

            return ipAddress;
        }

        public static string GetLocalMachineExternalIpAddressViaNetworkInterface(ISWLogger logger)
        {
            string ipAddress = string.Empty;

            // Adapters are scanned in the order the OS returns them, with no check of status or
            // type. The first IPv4 unicast address found ends the search, and an empty string is
            // returned if none exists. No exceptions are caught in this method.
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            if (nics != null)
            {
                foreach (NetworkInterface adapter in nics)
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    if (properties != null && properties.UnicastAddresses != null)
                    {
                        UnicastIPAddressInformation ipAddressInfo = properties.UnicastAddresses.Where(
                            (unicastAddress) => unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault();

                        if (ipAddressInfo != null)
                        {
                            ipAddress = ipAddressInfo.Address.ToString();
                            break;
                        }
                    }
                }
            }

            return ipAddress;
        }

        /// <summary>
        /// Chains GetHostName into GetExtenralIpAddressViaDns, both of which already catch and log
        /// their own failures; the catch here is a further guard.
        /// </summary>
        public static string GetLocalMachineExtenralIpAddressViaDns(ISWLogger logger)
        {
            string ipAddress = string.Empty;

            try
            {
                string hostName = GetHostName(logger);
                ipAddress = GetExtenralIpAddressViaDns(hostName, logger);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("MachineAddressHelper: Could not find external ip address. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
            }

            return ipAddress;
        }

        /// <summary>
        /// Falls back to defaultAddress when the DNS route yields null or an empty string.
        /// </summary>
        public static string GetLocalMachineExtenralIpAddressViaDns(string defaultAddress, ISWLogger logger)
        {
            string ipAddress = GetLocalMachineExtenralIpAddressViaDns(logger);
            if (!string.IsNullOrEmpty(ipAddress))
            {
                return ipAddress;
            }

            return defaultAddress;
        }

        /// <summary>
        /// Resolves hostName and returns the first IPv4 (InterNetwork) entry in AddressList order,
        /// skipping IPv6 entries. Each failure path logs its own message and leaves the result
        /// empty.
        /// </summary>
        public static string GetExtenralIpAddressViaDns(string hostName, ISWLogger logger)
        {
            string ipAddress = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(hostName))
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(hostName);
                    if (hostEntry != null && hostEntry.AddressList != null)
                    {
                        IPAddress entryAddress = hostEntry.AddressList.FirstOrDefault((address) => address.AddressFamily == AddressFamily.InterNetwork);
                        if (entryAddress != null)
                        {
                            ipAddress = entryAddress.ToString();
                        }
                        else
                        {
                            logger.ErrorFormat("MachineAddressHelper: Could not find IpV4Address entry for host name: {0}.", hostName);
                        }
                    }
                    else
                    {
                        logger.ErrorFormat("MachineAddressHelper: Could not find host entry by host name: {0}.", hostName);
                    }
                }
                else
                {
                    logger.ErrorFormat("MachineAddressHelper: Could not find host name for current machine.");
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("MachineAddressHelper: Could not find external ip address. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
            }

            return ipAddress;
        }
    }
}
