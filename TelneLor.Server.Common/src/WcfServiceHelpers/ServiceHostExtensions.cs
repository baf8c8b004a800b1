/*
 * Lets a WCF service host build service instances through a supplied factory instead of the
 * service's parameterless constructor. ConfigureInstanceFactory adds a service behavior to the
 * host description. When the host opens, ApplyDispatchBehavior installs that same object as the
 * instance provider of the service's endpoints. WCF then calls GetInstance to get service objects
 * and ReleaseInstance to release them, which disposes those that are IDisposable.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace TelneLor.Server.Common.WcfServiceHelpers
{
    public static class ServiceHostExtensions
    {
        /// <summary>
        /// Makes the host create each service instance with the factory, so a service class can
        /// take constructor arguments. Call before the host is opened.
        /// </summary>
        public static void ConfigureInstanceFactory<TService>(this ServiceHost serviceHost, Func<TService> factory)
        {
            if (serviceHost == null)
            {
                throw new ArgumentNullException("serviceHost");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // This must run before the host opens, because WCF reads these behaviors then. The
            // behaviors collection is keyed by type, so a second call for the same TService
            // throws.
            serviceHost.Description.Behaviors.Add(new InstanceFactoryBehavior<TService>(factory));
        }

        private sealed class InstanceFactoryBehavior<TService> : IServiceBehavior, IInstanceProvider
        {
            private const string MetadataExchangeContractName = "IMetadataExchange";

            private readonly Func<TService> factory;

            public InstanceFactoryBehavior(Func<TService> factory)
            {
                this.factory = factory;
            }

            /// <summary>
            /// Both overloads call the factory every time, so each instance WCF asks for is a new
            /// object from it.
            /// </summary>
            public object GetInstance(InstanceContext instanceContext)
            {
                return factory();
            }

            public object GetInstance(InstanceContext instanceContext, Message message)
            {
                return factory();
            }

            public void ReleaseInstance(InstanceContext instanceContext, object instance)
            {
                // Instances that are not IDisposable are simply dropped.
                var disposable = instance as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                foreach (ChannelDispatcherBase dispatcherBase in serviceHostBase.ChannelDispatchers)
                {
                    var channelDispatcher = dispatcherBase as ChannelDispatcher;
                    // Only a ChannelDispatcher exposes the Endpoints that a provider is set on;
                    // other kinds of dispatcher are skipped.
                    if (channelDispatcher == null)
                    {
                        continue;
                    }

                    foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                    {
                        // Only the service's own end points; metadata end points keep their
                        // provider.
                        if (endpointDispatcher.ContractName != MetadataExchangeContractName)
                        {
                            // One behavior object serves as the provider for every matching
                            // endpoint.
                            endpointDispatcher.DispatchRuntime.InstanceProvider = this;
                        }
                    }
                }
            }

            /// <summary>
            /// Required by IServiceBehavior; this behavior adds no binding parameters and its
            /// Validate checks nothing.
            /// </summary>
            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
                Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }
        }
    }
}
