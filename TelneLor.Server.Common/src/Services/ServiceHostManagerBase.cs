using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.Services
{
    /// <summary>
    /// Hosts one WCF service at the given base addresses; its end points and bindings come from the
    /// service's entry in the configuration file. This class must be inherited.
    /// </summary>
    /// <typeparam name="TService">The service class.</typeparam>
    /// <typeparam name="TFaultExceptionDetail">Type of the detail the service's faults carry.</typeparam>
    public abstract class ServiceHostManagerBase<TService, TFaultExceptionDetail> : IDisposable
    {
        private readonly Uri[] hostUri;
        private readonly object syncLock = new object();
        private ServiceHost serviceHost;
        private bool disposed;

        protected ServiceHostManagerBase(ISWLogger logger, Uri[] hostUri)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (hostUri == null)
            {
                throw new ArgumentNullException("hostUri");
            }

            this.Logger = logger;
            this.hostUri = hostUri;
        }

        protected ISWLogger Logger { get; private set; }

        /// <summary>
        /// Opens the service host; false when it could not be opened, the reason being logged.
        /// </summary>
        public virtual bool Start()
        {
            lock (syncLock)
            {
                if (serviceHost != null)
                {
                    return true;
                }

                var host = new ServiceHost(typeof(TService), hostUri);
                try
                {
                    ConfigureServiceHost(host);
                    if (Type.GetType("Mono.Runtime") != null)
                    {
                        host.Description.Behaviors.Add(new ParameterInspectorsBehavior());
                    }
                    host.Open();
                    serviceHost = host;
                    Logger.InfoFormat("{0} service host opened at {1}.", typeof(TService).Name, string.Join<Uri>(", ", hostUri));
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("{0} service host could not be opened at {1}.", typeof(TService).Name, string.Join<Uri>(", ", hostUri)), ex);
                    host.Abort();
                    return false;
                }
            }
        }

        /// <summary>
        /// Closes the service host; a host that does not close in time is aborted.
        /// </summary>
        public virtual void Stop()
        {
            lock (syncLock)
            {
                if (serviceHost == null)
                {
                    return;
                }

                try
                {
                    if (serviceHost.State == CommunicationState.Faulted)
                    {
                        serviceHost.Abort();
                    }
                    else
                    {
                        serviceHost.Close();
                    }
                    Logger.InfoFormat("{0} service host closed.", typeof(TService).Name);
                }
                catch (Exception ex)
                {
                    Logger.Warn(string.Format("{0} service host did not close; aborting it.", typeof(TService).Name), ex);
                    serviceHost.Abort();
                }
                finally
                {
                    serviceHost = null;
                }
            }
        }

        /// <summary>
        /// Mono's dispatcher registers the parameter inspectors of an operation but never calls
        /// them; under Mono this behaviour wraps each operation's invoker so that they run around
        /// the call, as the .NET Framework's dispatcher runs them.
        /// </summary>
        private sealed class ParameterInspectorsBehavior : IServiceBehavior
        {
            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers.OfType<ChannelDispatcher>())
                {
                    foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                    {
                        foreach (DispatchOperation operation in endpointDispatcher.DispatchRuntime.Operations)
                        {
                            operation.Invoker = new InspectingInvoker(operation, operation.Invoker);
                        }
                    }
                }
            }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
                System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
            {
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }
        }

        private sealed class InspectingInvoker : IOperationInvoker
        {
            private readonly DispatchOperation operation;
            private readonly IOperationInvoker inner;

            public InspectingInvoker(DispatchOperation operation, IOperationInvoker inner)
            {
                this.operation = operation;
                this.inner = inner;
            }

            public bool IsSynchronous
            {
                get { return inner.IsSynchronous; }
            }

            public object[] AllocateInputs()
            {
                return inner.AllocateInputs();
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                var states = operation.ParameterInspectors.Select(inspector => inspector.BeforeCall(operation.Name, inputs)).ToArray();
                object result = inner.Invoke(instance, inputs, out outputs);
                for (int i = states.Length - 1; i >= 0; i--)
                {
                    operation.ParameterInspectors[i].AfterCall(operation.Name, outputs, result, states[i]);
                }
                return result;
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                return inner.InvokeBegin(instance, inputs, callback, state);
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                return inner.InvokeEnd(instance, out outputs, result);
            }
        }

        /// <summary>
        /// Adds behaviours and the instance factory to the host before it is opened.
        /// </summary>
        protected abstract void ConfigureServiceHost(ServiceHost serviceHost);

        /// <summary>
        /// Reads an integer app setting, the default standing when it is missing or not a number.
        /// </summary>
        protected int ReadIntAppSetting(string key, int defaultValue)
        {
            int value;
            if (!ConfigurationFileSettingsHelper.TryReadAppSetting(key, out value))
            {
                Logger.InfoFormat("App setting [{0}] not read; default value {1} is used.", key, defaultValue);
                return defaultValue;
            }
            return value;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Stop();
                }
                disposed = true;
            }
        }
    }
}
