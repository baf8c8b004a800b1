/*
 * Five priority levels, numbered implicitly in order from Lowest (0) to Highest (4).
 */
namespace TelneLor.Server.Common.Threading
{
    public enum WorkItemPriority
    {
        Lowest = 0,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest,
    }
}
