/*
 * Creates one BasicHttpRequestProcessor per request, rooted at the WebServerStaticContent folder
 * beside the entry assembly, with the download page template file as the default page for a bare
 * "/".
 */
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public class RequestProcessorFactory: IRequestProcessorFactory
    {
        /// <summary>
        /// Taken from the entry assembly, which can lie elsewhere than the executing assembly or
        /// app base that the binary strategy checks; binary files outside those folders are refused
        /// with 403.
        /// </summary>
        private string staticPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        private string serverDirectory = "WebServerStaticContent";

        public IRequestProcessor CreateProcessor(HttpListenerContext context, Regex virtualDirRegEx, ISWLogger log)
        {
            var requestProcessor = new BasicHttpRequestProcessor(context, virtualDirRegEx, log)
                                       {
                                           ProcessorRootDir = Path.Combine(staticPath, serverDirectory),
                                           DefaultPageFile = Templates.OBVITOEngineDownloadPage.ToDescription()
                                       };

            return requestProcessor;
        }
    }
}
