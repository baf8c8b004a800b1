/*
 * Contract for a service recording traffic of attached sessions, started and stopped explicitly.
 */
namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.TrafficLogging.Interfaces
{
    public interface IOtiSessionTrafficLogger
    {
        void AttachLogger(OtiSession session);

        void DetachLogger(string sessionId);

        void Start();

        void Stop();
    }
}
