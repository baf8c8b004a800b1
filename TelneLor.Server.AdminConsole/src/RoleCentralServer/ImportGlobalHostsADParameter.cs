/*
 * Carries the AD connection settings, the group list and the caller callbacks that
 * ImportComputersAD reads.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    internal sealed class ImportGlobalHostsADParameter
    {
        public string Server { get; set; }

        public string UserName { get; set; }

        public Func<string> UserPasswordDelegate { get; set; }

        /// <summary>
        /// Must not be null; each entry is passed to the AD browser as-is and logged as a Sid.
        /// </summary>
        public IEnumerable<string> Groups { get; set; }

        /// <summary>
        /// Receives the number of computers found; returning false stops the import before any host
        /// is added.
        /// </summary>
        public Func<int, bool> ConfirmationDelegate { get; set; }

        public Action<int> ProgressBarDelegate { get; set; }

        public Action<int> ComputerSearchProgressDelegate { get; set; }

        public Action ComputerSearchProgressRunDelegate { get; set; }

        public Action<int, int> CalculateFinalStatusDelegate { get; set; }

        /// <summary>
        /// Invoked without a null check; Guid.Empty stops the import.
        /// </summary>
        public Func<Guid> GetFolderFuncDelegate { get; set; } 

        public Action<EndpointNotFoundException> HandleConnectionExceptionDelegate { get; set; }
    }
}
