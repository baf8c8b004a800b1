/*
 * Contract for asking whether the role is enabled and whether it is running.
 */
namespace TelneLor.Server.RoleOTIProxy.Common
{
    public interface IExecutive
    {
        bool IsRoleEnabled();
        bool IsRoleRunning();
    }
}
