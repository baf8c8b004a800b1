namespace TelneLor.Server.RoleOTIProxy.Common.Pingback
{
	/// <summary>
	/// Reply to a pingback request; a new instance reports Unknown unless another code is given.
	/// </summary>
	public class PingbackResponseMessage
	{
		private PingbackStatusCode _statusCode;

		public PingbackResponseMessage()
			: this(PingbackStatusCode.Unknown)
		{
		}

		public PingbackResponseMessage(PingbackStatusCode statusCode)
		{
			_statusCode = statusCode;
		}

		public PingbackStatusCode StatusCode
		{
			get { return _statusCode; }
			set { _statusCode = value; }
		}
	}
}
