using System;
using System.ServiceModel;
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
