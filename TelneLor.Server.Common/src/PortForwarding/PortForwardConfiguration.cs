/*
 * Manages Windows port proxy rules by running netsh with "interface portproxy" arguments. The add,
 * remove, reset and list methods each build an argument string and pass it to ProcessCommand.
 * ProcessCommand starts netsh.exe, under the stored credentials when there are any, and treats
 * exit code 0 as success. Port and address values are checked by IsSafeArgument before they are
 * formatted into a command line. Listing parses netsh's table output with a regular expression
 * into PortForward objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace TelneLor.Server.Common.PortForwarding
{
    public class PortForwardConfiguration:IPortForwardConfiguration
    {
        /// <summary>
        /// When the three-argument constructor sets this, every netsh process starts under that
        /// account; when it is null, netsh runs under the current process's account.
        /// </summary>
        private System.Net.NetworkCredential Credentials {get; set;}

        public PortForwardConfiguration()
        {
        }

        // This is a legacy Credentials check, This is useful to ensure the Windows account has the correct access to 
        // execute Netsh commands with rights for Port Forwarding
        public PortForwardConfiguration(string username, string password, string domain)
        {
            // Domain is not checked, so a null domain goes on to NetworkCredential as it is.
            if (username == null) 
                throw new ArgumentNullException("username");
            if (password == null)
                throw new ArgumentNullException("password");
            Credentials = new NetworkCredential(username, password, domain);
        }


        public bool AddPortForwarding(params string[] args)
        {
            if (args == null)
                throw new ArgumentNullException("args");

            // Fewer than three values cannot fill listen port, connect address and connect port.
            if (args.Length < 3)
                throw new ArgumentException("Invalid argument count: Expect at least 3 items");

            PortForward portForward = args.Length == 3
                ? new PortForward {ListenPort = args[0], ConnectAddress = args[1], ConnectPort = args[2]}
                : new PortForward {ListenAddress = args[0], ListenPort = args[1], ConnectAddress = args[2], ConnectPort = args[3]};
            bool success = AddPortForwarding(portForward);
                    
            return success;
        }

        public bool AddPortForwarding(PortForward forward)
        {
            if (forward == null)
                throw new ArgumentNullException("forward");

            // A value with whitespace or a double quote would split or re-quote the netsh command
            // line, so such input returns false without starting netsh; null values pass and
            // format as empty text.
            if (!IsSafeArgument(forward.ListenAddress) || !IsSafeArgument(forward.ListenPort) ||
                !IsSafeArgument(forward.ConnectAddress) || !IsSafeArgument(forward.ConnectPort))
                return false;

            // An empty or null ListenAddress leaves listenaddress out of the command, so netsh
            // picks the listen address itself.
            string args = string.IsNullOrEmpty(forward.ListenAddress)
                              ? string.Format("interface portproxy add v4tov4 listenport={0} connectaddress={1} connectport={2}",
                                              forward.ListenPort, forward.ConnectAddress, forward.ConnectPort)
                              : string.Format("interface portproxy add v4tov4 listenaddress={0} listenport={1} connectaddress={2} connectport={3}",
                                              forward.ListenAddress, forward.ListenPort, forward.ConnectAddress, forward.ConnectPort);
            
            string output;
            return ProcessCommand(args, out output);
        }

        public bool RemovePortForwarding(string listenPort)
        {
            if (!IsSafeArgument(listenPort))
                return false;

            string args = string.Format("interface portproxy delete v4tov4 listenport={0}",listenPort);
            
            string output;
            return ProcessCommand(args, out output);
        }

        /// <summary>
        /// The reset command removes every portproxy entry, not only the ones added through this
        /// class.
        /// </summary>
        public bool RemoveAllPortForwarding()
        {
            string output;
            return ProcessCommand("interface portproxy reset", out output);
            
        }

        public List<PortForward> GetCurrentPortForwarding()
        {
            // Stays null when netsh exits with a non-zero code, so callers get null on failure and
            // an empty list when no line matches.
            List<PortForward> portForwards = null;
            string output;
            bool success = ProcessCommand("interface portproxy show all", out output);
            if (success)
            {
                MatchCollection results = System.Text.RegularExpressions.Regex.Matches(output, @"(?<listenAddress>[0-9\.\*]+)\s+(?<listenPort>[0-9]+)\s+(?<connectAddress>[0-9\.\*]+)\s+(?<connectPort>[0-9]+)");
                portForwards = results.Cast<Match>().Select(x => new PortForward
                                                                     {
                                                                         ListenAddress = x.Groups["listenAddress"].Value,
                                                                         ListenPort = x.Groups["listenPort"].Value,
                                                                         ConnectAddress = x.Groups["connectAddress"].Value,
                                                                         ConnectPort = x.Groups["connectPort"].Value,
                                                                     }).ToList();
            }
            return portForwards;
        }

        private static bool IsSafeArgument(string value)
        {
            // Returns true for null and for text with no whitespace and no double quote; e.g.
            // "8080" passes, while "80 80" and a value holding a quote fail.
            return value == null || !value.Any(c => char.IsWhiteSpace(c) || c == '"');
        }
        
        private bool ProcessCommand(string netshArguments, out string output)
        {
            // Windows requires NETSH with Administrator Privileges, for this reason we must use ProcessStartInfo if this is Null, args will be executed under
            // LocalService, NetworkService or LocalSystem accounts, where privledges are adequate.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "netsh.exe",
                Arguments = netshArguments,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            };
            // ProcessStartInfo only accepts a user name when UseShellExecute is false, as set
            // above; SecurePassword supplies the SecureString form that Password takes.
            if (Credentials != null)
            {
                startInfo.UserName = Credentials.UserName;
                startInfo.Password = Credentials.SecurePassword;
                startInfo.Domain = Credentials.Domain;
            }
            Process process = new Process {StartInfo = startInfo};
            process.Start();
            // Output is read to the end before WaitForExit, because waiting first could block
            // forever once netsh fills the redirected output pipe.
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Any exception from starting netsh is not caught here and reaches the caller of the
            // public method.
            bool success = process.ExitCode == 0;
            return success;
        }
    }
}
