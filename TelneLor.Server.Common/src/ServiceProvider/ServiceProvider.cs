using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneLor.Server.Common.ServiceProvider
{
    /// <summary>
    /// Process-wide registry of shared objects, each kept under the type it was registered as.
    /// </summary>
    public class ServiceProvider
    {
        private static readonly ServiceProvider instance = new ServiceProvider();

        private readonly object syncLock = new object();

        /// <summary>
        /// Kept in registration order, so GetServices returns services in the order they came.
        /// </summary>
        private readonly List<KeyValuePair<Type, object>> services = new List<KeyValuePair<Type, object>>();

        private ServiceProvider()
        {
        }

        public static ServiceProvider Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Registers the service under the given type; a service already held under that type is
        /// replaced.
        /// </summary>
        public void RegisterService(Type serviceType, object service)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            lock (syncLock)
            {
                services.RemoveAll(entry => entry.Key == serviceType);
                services.Add(new KeyValuePair<Type, object>(serviceType, service));
            }
        }

        /// <summary>
        /// Returns the service registered as T, or else the first registered service that is a T;
        /// null when there is none.
        /// </summary>
        public T GetService<T>() where T : class
        {
            lock (syncLock)
            {
                foreach (var entry in services)
                {
                    if (entry.Key == typeof(T))
                    {
                        return entry.Value as T;
                    }
                }

                return services.Select(entry => entry.Value).OfType<T>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns every registered service that is a T.
        /// </summary>
        public IEnumerable<T> GetServices<T>() where T : class
        {
            lock (syncLock)
            {
                return services.Select(entry => entry.Value).OfType<T>().ToList();
            }
        }

        /// <summary>
        /// Removes the service registered under the given type; nothing happens when there is none.
        /// </summary>
        public void DropService(Type serviceType)
        {
            lock (syncLock)
            {
                services.RemoveAll(entry => entry.Key == serviceType);
            }
        }

        /// <summary>
        /// Returns the object registered as T, creating and registering a new T first when there is
        /// none.
        /// </summary>
        public static T GetOrRegisterObject<T>() where T : class, new()
        {
            return GetOrRegisterObject<T, T>();
        }

        /// <summary>
        /// Returns the object registered as TService, creating and registering a new TImplementation
        /// under TService first when there is none.
        /// </summary>
        public static TService GetOrRegisterObject<TService, TImplementation>()
            where TService : class
            where TImplementation : TService, new()
        {
            lock (instance.syncLock)
            {
                foreach (var entry in instance.services)
                {
                    if (entry.Key == typeof(TService))
                    {
                        return (TService)entry.Value;
                    }
                }

                TService service = new TImplementation();
                instance.services.Add(new KeyValuePair<Type, object>(typeof(TService), service));
                return service;
            }
        }
    }
}
