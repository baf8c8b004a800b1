// Stand-in for CSLA .NET's default proxy factory: written from this product's callers; not the library's code.
namespace Csla.DataPortalClient
{
    using System;

    using Csla.Reflection;

    /// <summary>
    /// The built-in proxy factory ("Default"): every type goes through the proxy named by
    /// <see cref="ApplicationContext.DataPortalProxy"/> ("Local" or a type name).
    /// </summary>
    public class DataPortalProxyFactory : IDataPortalProxyFactory
    {
        private static readonly object syncLock = new object();
        private static Type proxyType;

        /// <summary>
        /// Creates the configured proxy.
        /// </summary>
        public IDataPortalProxy Create(Type objectType)
        {
            Type type;
            lock (syncLock)
            {
                if (proxyType == null)
                {
                    var proxyName = ApplicationContext.DataPortalProxy;
                    proxyType = proxyName == "Local" ? typeof(LocalProxy) : Type.GetType(proxyName, true, true);
                }

                type = proxyType;
            }

            return (IDataPortalProxy)MethodCaller.CreateInstance(type);
        }

        /// <summary>
        /// Forgets the proxy type, so the next call reads the setting again.
        /// </summary>
        public void ResetProxyType()
        {
            lock (syncLock)
            {
                proxyType = null;
            }
        }
    }
}
