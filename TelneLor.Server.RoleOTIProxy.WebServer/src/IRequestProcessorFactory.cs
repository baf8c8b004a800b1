/*
 * Builds a processor for one context, passing on the virtual-directory regex and the logger.
 */
using System.Net;
using System.Text.RegularExpressions;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public interface IRequestProcessorFactory
    {
        IRequestProcessor CreateProcessor(HttpListenerContext context, Regex virtualDirRegEx, ISWLogger log);
    }
}
