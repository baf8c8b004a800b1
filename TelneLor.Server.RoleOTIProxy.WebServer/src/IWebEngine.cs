/*
 * Server lifecycle: Start begins accepting requests and Stop ends it.
 */
namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    public interface IWebEngine
    {
        void Start();

        void Stop();
    }
}
