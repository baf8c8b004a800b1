/*
 * Contract for producing a new session id string.
 */
namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration.Interfaces
{
    public interface ISessionIdGeneratingStrategy
    {
        string Generate();
    }
}
