/*
 * One request's handler; the root folder and default page must be set before ProcessRequest.
 */
namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public interface IRequestProcessor
    {
        string ProcessorRootDir { get; set; }

        string DefaultPageFile { get; set; }

        void ProcessRequest();
    }
}
