using System.ServiceModel;

namespace TelneLor.Server.Common.WcfServiceHelpers
{
    /// <summary>
    /// Use this interface if you want to have abstract layer for EndpointAddress and IChannel
    /// </summary>
    public interface IWcfServiceChannelWrapper<T>
    {
        /// <summary>
        /// Lets callers read the target address and typed channel without depending on a concrete
        /// WCF client class.
        /// </summary>
        EndpointAddress EndpointAddress { get; }
        T Channel { get; }
    }
}
