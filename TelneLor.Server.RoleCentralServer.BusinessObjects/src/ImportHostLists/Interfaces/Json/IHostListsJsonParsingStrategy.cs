using System.Collections.Generic;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Implementation.Json;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Interfaces.Json
{
    /// <summary>
    /// Common interface for all json parsing strategies.
    /// </summary>
    internal interface IHostListsJsonParsingStrategy
    {
        /// <summary>
        /// Checks if node information is valid.
        /// </summary>
        /// <param name="nodeInformation">Node information.</param>
        bool IsNodeValid(IDictionary<string, string> nodeInformation);

        /// <summary>
        /// Main method to parse json.
        /// </summary>
        /// <param name="nodeInformation">Node information to parse.</param>
        /// <returns>Parsed node structure.</returns>
        HostListParsedNodeInformation Parse(IDictionary<string, string> nodeInformation);
    }
}
