using System.ServiceModel;
using System.ServiceModel.Channels;

namespace TelneLor.Server.Common.WcfServiceHelpers
{
    public static class WcfServiceTools
    {
        /// <summary>
        /// Address of the client of the service call in progress; null outside a service call or
        /// when the transport does not tell it.
        /// </summary>
        public static string GetClientIpAddress()
        {
            OperationContext context = OperationContext.Current;
            if (context == null)
            {
                return null;
            }

            object property;
            if (!context.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out property))
            {
                return null;
            }

            var endpoint = property as RemoteEndpointMessageProperty;
            return endpoint != null ? endpoint.Address : null;
        }
    }
}
