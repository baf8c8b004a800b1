// Stand-in for CSLA .NET's WcfProxy: written from this product's callers; not the library's code.
namespace Csla.DataPortalClient
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    using Csla.Server;
    using Csla.Server.Hosts;
    using Csla.Server.Hosts.WcfChannel;

    /// <summary>
    /// Carries data portal calls to a remote <see cref="WcfPortal"/> over WCF.
    /// </summary>
    /// <remarks>
    /// By default the channel factory is built from the client endpoint named
    /// <see cref="EndPoint"/> ("WcfDataPortal") in the application's configuration
    /// (system.serviceModel/client/endpoint with contract="Csla.Server.Hosts.IWcfPortal").
    /// Subclasses override <see cref="GetChannelFactory"/> to build binding and address in
    /// code. A new channel is opened and closed for each call.
    /// </remarks>
    public class WcfProxy : IDataPortalProxy
    {
        private const string DefaultEndPoint = "WcfDataPortal";

        /// <summary>
        /// Creates the proxy.
        /// </summary>
        public WcfProxy()
        {
            EndPoint = DefaultEndPoint;
        }

        /// <summary>Always true.</summary>
        public bool IsServerRemote
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the name of the client endpoint in the configuration.
        /// </summary>
        public string EndPoint { get; protected set; }

        /// <summary>
        /// Returns the channel factory to use for communicating with the remote service.
        /// </summary>
        protected virtual ChannelFactory<IWcfPortal> GetChannelFactory()
        {
            return new ChannelFactory<IWcfPortal>(EndPoint);
        }

        /// <summary>
        /// Returns the channel to call the remote service through.
        /// </summary>
        protected virtual IWcfPortal GetProxy(ChannelFactory<IWcfPortal> factory)
        {
            return factory.CreateChannel();
        }

        /// <summary>Creates an object on the remote server.</summary>
        public DataPortalResult Create(Type objectType, object criteria, DataPortalContext context)
        {
            var request = new CreateRequest(objectType, criteria, context);
            return Call(portal => portal.Create(request));
        }

        /// <summary>Fetches an object from the remote server.</summary>
        public DataPortalResult Fetch(Type objectType, object criteria, DataPortalContext context)
        {
            var request = new FetchRequest(objectType, criteria, context);
            return Call(portal => portal.Fetch(request));
        }

        /// <summary>Saves an object or runs a command on the remote server.</summary>
        public DataPortalResult Update(object obj, DataPortalContext context)
        {
            var request = new UpdateRequest(obj, context);
            return Call(portal => portal.Update(request));
        }

        /// <summary>Deletes an object on the remote server.</summary>
        public DataPortalResult Delete(Type objectType, object criteria, DataPortalContext context)
        {
            var request = new DeleteRequest(objectType, criteria, context);
            return Call(portal => portal.Delete(request));
        }

        private DataPortalResult Call(Func<IWcfPortal, WcfResponse> operation)
        {
            var factory = GetChannelFactory();
            // Windows transport credentials are the process user's own; Mono's HTTP channel wants
            // that user's name given before it sends.
            var http = factory.Endpoint.Binding as BasicHttpBinding;
            if (http != null && http.Security.Transport.ClientCredentialType == HttpClientCredentialType.Windows
                && string.IsNullOrEmpty(factory.Credentials.UserName.UserName))
            {
                factory.Credentials.UserName.UserName = Environment.UserName;
            }
            WcfResponse response;
            // Mono's HttpWebRequest resumes on the caller's synchronization context: a call made
            // from a UI thread, which waits here for the reply, would wait on itself.
            var callerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var portal = GetProxy(factory);
                var channel = portal as ICommunicationObject;
                try
                {
                    response = operation(portal);
                    if (channel != null)
                    {
                        channel.Close();
                    }
                }
                catch
                {
                    if (channel != null)
                    {
                        channel.Abort();
                    }

                    throw;
                }

                factory.Close();
            }
            catch
            {
                factory.Abort();
                throw;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(callerContext);
            }

            if (response == null)
            {
                throw new CommunicationException("The data portal returned no response.");
            }

            var error = response.Result as Exception;
            if (error != null)
            {
                throw error;
            }

            return (DataPortalResult)response.Result;
        }
    }
}
