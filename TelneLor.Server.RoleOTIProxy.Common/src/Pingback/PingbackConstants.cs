/*
 * Holds the shared name under which a pingback token is passed.
 */
namespace TelneLor.Server.RoleOTIProxy.Common.Pingback
{
	public static class PingbackConstants
	{
		public static readonly string PingBackTokenQueryKey = "PingbackToken";
	}
}
