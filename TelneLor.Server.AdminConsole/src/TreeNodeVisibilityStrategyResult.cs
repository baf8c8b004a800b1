/*
 * Carries whether a role is enabled and which tree node starts selected.
 */
namespace TelneLor.Server.AdminConsole
{
    public class TreeNodeVisibilityStrategyResult
    {
        public bool IsRoleEnabled { get; set; }
        public string DefaultSelectedNode { get; set; }
    }
}
