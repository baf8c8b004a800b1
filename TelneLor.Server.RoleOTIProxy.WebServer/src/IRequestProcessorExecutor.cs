/*
 * Decides how a received context is processed, for example on which thread; the regex strips the
 * virtual-directory prefix.
 */
using System.Net;
using System.Text.RegularExpressions;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public interface IRequestProcessorExecutor
    {
        void Execute(HttpListenerContext context, Regex virtualDirRegEx, ISWLogger log);
    }
}
