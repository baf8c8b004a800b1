/*
 * Reads a file through the injected ITextFileRepository and returns its text encoded as UTF-8,
 * without setting a content type.
 */
using System.Net;
using System.Text;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    public class PlainTextGeneratorStrategy: IContentGeneratorStrategy
    {
        public ITextFileRepository TextFileRepository { get; set; }

        public byte[] Generate(HttpListenerContext context, string resourceName, ISWLogger log)
        {
            var responseBuilder = new StringBuilder();

            log.DebugFormat("HttpServer - accessing text resource with name - {0}", resourceName);  
            // If the repository returns null, Append adds nothing and the body is empty.
            responseBuilder.Append(TextFileRepository.GetFullContent(resourceName));

            var responseContent = Encoding.UTF8.GetBytes(responseBuilder.ToString());
            return responseContent;
        }
    }
}
