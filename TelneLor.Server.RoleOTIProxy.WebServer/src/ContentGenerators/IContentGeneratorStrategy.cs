/*
 * Produces a response body for a resolved file path, and may also adjust the response on the
 * context.
 */
using System.Net;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    internal interface IContentGeneratorStrategy 
    {
        byte[] Generate(HttpListenerContext context, string resourceName, ISWLogger log);
    }
}
