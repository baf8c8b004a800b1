using System;
using System.ServiceModel;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.WcfServiceHelpers
{
    /// <summary>
    /// A client channel to a service, its binding taken from the named client end point of the
    /// configuration file and its address given.
    /// </summary>
    public class WcfServiceChannelWrapper<T> : IWcfServiceChannelWrapper<T>, IDisposable
    {
        private static readonly ISWLogger log = new SWLogger();

        private readonly ChannelFactory<T> channelFactory;
        private readonly bool closeChannelOnDispose;
        private T channel;
        private bool disposed;

        /// <param name="endpointConfigurationName">Name of the client end point in the configuration file.</param>
        /// <param name="serviceUri">Address of the service.</param>
        /// <param name="closeChannelOnDispose">When true, Dispose closes the channel and its factory.</param>
        public WcfServiceChannelWrapper(string endpointConfigurationName, Uri serviceUri, bool closeChannelOnDispose)
        {
            if (serviceUri == null)
            {
                throw new ArgumentNullException("serviceUri");
            }

            this.EndpointAddress = new EndpointAddress(serviceUri);
            this.closeChannelOnDispose = closeChannelOnDispose;
            this.channelFactory = new ChannelFactory<T>(endpointConfigurationName, this.EndpointAddress);
        }

        public EndpointAddress EndpointAddress { get; private set; }

        /// <summary>
        /// Created on first use.
        /// </summary>
        public T Channel
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                if (channel == null)
                {
                    channel = channelFactory.CreateChannel();
                }
                return channel;
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;

            if (closeChannelOnDispose)
            {
                Close(channel as ICommunicationObject);
                Close(channelFactory);
            }
        }

        /// <summary>
        /// A faulted object cannot be closed, so it is aborted instead.
        /// </summary>
        private static void Close(ICommunicationObject communicationObject)
        {
            if (communicationObject == null)
            {
                return;
            }

            try
            {
                if (communicationObject.State == CommunicationState.Faulted)
                {
                    communicationObject.Abort();
                }
                else
                {
                    communicationObject.Close();
                }
            }
            catch (Exception ex)
            {
                log.DebugFormat("Closing WCF channel failed, aborting it: {0}", ex.Message);
                communicationObject.Abort();
            }
        }
    }
}
