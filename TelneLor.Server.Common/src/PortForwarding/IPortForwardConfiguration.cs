/*
 * Contract for adding port forwards, from argument strings or a PortForward, removing them by
 * listen port or all together, and listing the current ones; add and remove return a bool.
 */
using System.Collections.Generic;

namespace TelneLor.Server.Common.PortForwarding
{
    public interface IPortForwardConfiguration
    {
        bool AddPortForwarding(params string[] args);
        bool AddPortForwarding(PortForward forward);
        bool RemovePortForwarding(string listenPort);
        bool RemoveAllPortForwarding();
        List<PortForward> GetCurrentPortForwarding();
    }
}
