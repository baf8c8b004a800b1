/*
 * Carries a pingback status code and exposes it as a settable property.
 */
namespace TelneLor.Server.RoleOTIProxy.Common.Pingback
{
    public class PingbackResponseMessage
    {
        private PingbackStatusCode _statusCode = 0;

        /// <summary>
        /// Chains with status 0, matching the field's initial value.
        /// </summary>
        public PingbackResponseMessage()
            : this(0)
        {
        }

        public PingbackResponseMessage(PingbackStatusCode statusCode)
        {
            _statusCode = statusCode;
        }

        /// <summary>
        /// Gets or sets the status code
        /// </summary>
        public PingbackStatusCode StatusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }
    }
}
