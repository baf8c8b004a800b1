/*
 * Holds one forwarding rule: listen address and port, and the target address and port, as strings.
 */
namespace TelneLor.Server.Common.PortForwarding
{
	public class PortForward
	{
		public string ListenAddress
		{
			get;
			set;
		}
		public string ListenPort
		{
			get;
			set;
		}
		public string ConnectAddress
		{
			get;
			set;
		}
		public string ConnectPort
		{
			get;
			set;
		}
		public PortForward()
		{
		}
	}
}
