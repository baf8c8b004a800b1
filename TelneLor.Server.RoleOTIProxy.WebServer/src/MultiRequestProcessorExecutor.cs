/*
 * Runs each request's ProcessRequest on its own newly created thread, so Execute returns right
 * after starting it; RequestProcessorFactory must be assigned before the first call.
 */
using System.Net;
using System.Text.RegularExpressions;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public class MultiRequestProcessorExecutor : IRequestProcessorExecutor
    {
        public IRequestProcessorFactory RequestProcessorFactory { get; set; }
        
        public void Execute(HttpListenerContext context, Regex virtualDirRegEx, ISWLogger log)
        {
            var requestProcessor = RequestProcessorFactory.CreateProcessor(context, virtualDirRegEx, log);
            var thread = new System.Threading.Thread(requestProcessor.ProcessRequest);
            thread.Start();
        }
    }
}
