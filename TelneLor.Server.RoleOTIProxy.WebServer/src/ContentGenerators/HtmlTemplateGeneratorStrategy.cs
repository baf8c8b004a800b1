/*
 * Renders an HTML template into UTF-8 bytes for an HTTP request, using a download-page model built
 * from the query string. If session_id is present, an agent connection URL is built from it
 * through the service provider. For resource names containing advancedDownload.html, the request
 * must carry a sid that matches an active session or a valid dl deployment key. Otherwise the
 * error page from the static content folder is rendered instead. The final path must resolve
 * inside that folder before the template is read from the repository and rendered with the model.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.MrcAgent.Interfaces;
using TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine;
using TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine.Model;
using System.IO;
using System.Reflection;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    public class HtmlTemplateGeneratorStrategy : IContentGeneratorStrategy
    {
        /// <summary>
        /// Must be assigned before Generate is called, since the template content is read through
        /// it.
        /// </summary>
        public IHtmlTemplateRepository HtmlTemplateRepository { get; set; }
        public byte[] Generate(HttpListenerContext context, string resourceName, ISWLogger log)
        {
            // Both stay empty when session_id is absent, so the model receives empty strings
            // rather than null.
            var connectionUrl = string.Empty;
            var uniqueSessionId = string.Empty;

            var queryList = context.Request.QueryString;

            if (queryList["session_id"] != null)
            {
                var urlBuilder = ServiceProvider.Instance.GetService<IAgentConnectionUrlBuilder>();
                connectionUrl = urlBuilder.BuildUrl(queryList["session_id"]);
                uniqueSessionId = queryList["session_id"];
            }

            // need to process the query string
            string queryString =  (context.Request.Url.Query.Length > 0)? context.Request.Url.Query.Substring(1) : context.Request.Url.Query;
            // if query string contains only digits we can assume it is an SID
            string extendedQueryString = string.Format("?{0}{1}", queryString.All(char.IsDigit) ? "sid=" : string.Empty, queryString);
            // The query string has its leading '?' removed, and sid= is prefixed when only digits
            // remain: "?12345" becomes "?sid=12345", while "?dl=ab" stays "?dl=ab". An empty query
            // also counts as all digits and yields "?sid=". Every model value is HTML-encoded
            // before it reaches the template.
            var model = new OBVITOEngineDownloadPageModel
                            {
                              AgentConnectionURL = WebUtility.HtmlEncode(connectionUrl),
                              SessionId = WebUtility.HtmlEncode(uniqueSessionId),
                              QueryString = WebUtility.HtmlEncode(extendedQueryString),
                            };

            // Points to the WebServerStaticContent folder beside the entry assembly. It serves as
            // the root of the error page and as the boundary for the path check below.
            var resourceDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WebServerStaticContent");

            // we are here checking for query string to contain either valid Session Id or Deploment link key 
            // for serving Download Agent page or else serve error page.
            if (resourceName.Contains(@"advancedDownload.html"))
            {
                
                bool hasValidSessionOrKey = false;

                if (queryList["sid"] != null)
                {
                    var sessionEngine = ServiceProvider.Instance.GetService<ISessionEngine>();
                    var allActiveSessions = sessionEngine.GetActiveSessionList();
                    // Active session IDs are compared case-insensitively with the sid value.
                    if (allActiveSessions.FirstOrDefault(x => x.Equals(queryList["sid"], StringComparison.InvariantCultureIgnoreCase)) != null)
                    {
                        hasValidSessionOrKey = true;
                    }
                    log.DebugFormat("Session ID '{0}' has been validated sucesfully.", queryList["sid"]);
                }

                // validate deployment key if present
                if (queryList["dl"] != null)
                {
                    // When both sid and dl are present, this result replaces the session check's
                    // result, so the deployment key alone decides.
                    hasValidSessionOrKey = UnattendedAgentDeployment.ValidateDeploymentLinkKey(queryList["dl"]);
                    log.DebugFormat("Deployment link key '{0}' has been validated sucesfully.", queryList["dl"]);
                }
               
                // if all else fails serve error page
                if (!hasValidSessionOrKey)
                {
                    log.Debug("Session ID or Deploment link key was not present or invalid. Displaying error page.");
                    // set page for error page
                    var resource = new BasicHttpRequestProcessor.ResourceInfo
                        {
                            LocalResourceName = @"OBVITODownloadErrorPage.html",
                            ResourceRootPath = resourceDir
                        };
                    // Replaces the requested name, so the error template is read and rendered with
                    // the same model.
                    resourceName = resource.GlobalResourceName;
                }
               
            }
            // Only templates inside the served folder are read.
            if (!Path.GetFullPath(resourceName).StartsWith(resourceDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                // GetFullPath resolves relative segments first. The separator is appended so that
                // a sibling folder whose name merely begins with the same text fails the check.
                throw new UnauthorizedAccessException("Remote user requested access to restricted path");
            }
            log.DebugFormat("HttpServer - accessing template resource with name - {0}", resourceName);
            var content = HtmlTemplateRepository.GetFullContent(resourceName);

            var engine = new RenderEngine();
            // The rendered string is encoded as UTF-8 and returned as the response body.
            var responseContent = Encoding.UTF8.GetBytes(engine.Render(model, content));
            return responseContent;
        }
    }
}
