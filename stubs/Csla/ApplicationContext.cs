// Stand-in for CSLA .NET's ApplicationContext: written from this product's callers; not the library's code.
namespace Csla
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using System.Security.Principal;
    using System.ServiceModel;

    using Csla.Security;

    /// <summary>
    /// Dictionary holding context values (LocalContext).
    /// </summary>
    [Serializable]
    public class ContextDictionary : HybridDictionary
    {
    }

    /// <summary>
    /// Application-wide settings of the data portal, the current user and the local context.
    /// </summary>
    /// <remarks>
    /// Inside a WCF service operation (the server side of a remote data portal call, or any
    /// other service of the process) the user and the local context belong to that operation
    /// alone, so nothing leaks from one request into the next. Elsewhere the local context
    /// belongs to the calling thread and the user is shared by the whole process.
    /// </remarks>
    public static class ApplicationContext
    {
        private const string DataPortalProxyKey = "CslaDataPortalProxy";
        private const string DataPortalUrlKey = "CslaDataPortalUrl";
        private const string DataPortalProxyFactoryKey = "CslaDataPortalProxyFactory";

        private static readonly object syncLock = new object();
        private static readonly ConditionalWeakTable<OperationContext, OperationState> operationStates =
            new ConditionalWeakTable<OperationContext, OperationState>();

        [ThreadStatic]
        private static ContextDictionary threadLocalContext;

        [ThreadStatic]
        private static OperationState threadScope;

        private static IPrincipal processUser;
        private static string dataPortalProxy;
        private static string dataPortalUrlString;
        private static string dataPortalProxyFactory;

        /// <summary>
        /// State that belongs to one server-side operation.
        /// </summary>
        internal sealed class OperationState
        {
            public readonly ContextDictionary LocalContext = new ContextDictionary();
            public IPrincipal User;
        }

        #region User and LocalContext

        /// <summary>
        /// Gets or sets the current user.
        /// </summary>
        public static IPrincipal User
        {
            get
            {
                var state = CurrentOperationState;
                if (state != null && state.User != null)
                {
                    return state.User;
                }

                lock (syncLock)
                {
                    if (processUser == null)
                    {
                        processUser = new UnauthenticatedPrincipal();
                    }

                    return processUser;
                }
            }
            set
            {
                var state = CurrentOperationState;
                if (state != null)
                {
                    state.User = value;
                    return;
                }

                lock (syncLock)
                {
                    processUser = value;
                }
            }
        }

        /// <summary>
        /// Gets the local context: values that never leave the current process.
        /// </summary>
        public static ContextDictionary LocalContext
        {
            get
            {
                var state = CurrentOperationState;
                if (state != null)
                {
                    return state.LocalContext;
                }

                if (threadLocalContext == null)
                {
                    threadLocalContext = new ContextDictionary();
                }

                return threadLocalContext;
            }
        }

        /// <summary>
        /// The state of the WCF service operation (or data portal server scope) running on this
        /// thread, or null outside of one.
        /// </summary>
        internal static OperationState CurrentOperationState
        {
            get
            {
                if (threadScope != null)
                {
                    return threadScope;
                }

                var operationContext = OperationContext.Current;
                if (operationContext != null && operationContext.EndpointDispatcher != null)
                {
                    return operationStates.GetValue(operationContext, c => new OperationState());
                }

                return null;
            }
        }

        /// <summary>
        /// Opens a server scope on this thread when no service operation is running, so that a
        /// remote call always has its own user and local context.
        /// </summary>
        /// <returns>The scope to dispose of at the end of the call, or null when the running
        /// operation already provides one.</returns>
        internal static IDisposable BeginServerScope()
        {
            if (CurrentOperationState != null)
            {
                return null;
            }

            var previous = threadScope;
            threadScope = new OperationState();
            return new ScopeRestorer(previous);
        }

        private sealed class ScopeRestorer : IDisposable
        {
            private readonly OperationState previous;

            public ScopeRestorer(OperationState previous)
            {
                this.previous = previous;
            }

            public void Dispose()
            {
                threadScope = previous;
            }
        }

        #endregion

        #region Data portal settings

        /// <summary>
        /// Gets or sets the type name of the client data portal proxy ("Local" for the
        /// in-process portal). Read from appSettings "CslaDataPortalProxy" until set.
        /// </summary>
        public static string DataPortalProxy
        {
            get
            {
                lock (syncLock)
                {
                    if (string.IsNullOrEmpty(dataPortalProxy))
                    {
                        dataPortalProxy = ReadSetting(DataPortalProxyKey);
                        if (string.IsNullOrEmpty(dataPortalProxy))
                        {
                            dataPortalProxy = "Local";
                        }
                    }

                    return dataPortalProxy;
                }
            }
            set
            {
                lock (syncLock)
                {
                    dataPortalProxy = value;
                }

                DataPortal.ResetProxyType();
            }
        }

        /// <summary>
        /// Gets or sets the URL of the remote data portal. Read from appSettings
        /// "CslaDataPortalUrl" until set.
        /// </summary>
        public static string DataPortalUrlString
        {
            get
            {
                lock (syncLock)
                {
                    if (dataPortalUrlString == null)
                    {
                        dataPortalUrlString = ReadSetting(DataPortalUrlKey);
                    }

                    return dataPortalUrlString;
                }
            }
            set
            {
                lock (syncLock)
                {
                    dataPortalUrlString = value;
                }
            }
        }

        /// <summary>
        /// Gets the URL of the remote data portal as a Uri.
        /// </summary>
        public static Uri DataPortalUrl
        {
            get
            {
                return new Uri(DataPortalUrlString);
            }
        }

        /// <summary>
        /// Gets or sets the type name of the proxy factory ("Default" for the built-in one that
        /// follows <see cref="DataPortalProxy"/>). Read from appSettings
        /// "CslaDataPortalProxyFactory" until set.
        /// </summary>
        public static string DataPortalProxyFactory
        {
            get
            {
                lock (syncLock)
                {
                    if (string.IsNullOrEmpty(dataPortalProxyFactory))
                    {
                        dataPortalProxyFactory = ReadSetting(DataPortalProxyFactoryKey);
                        if (string.IsNullOrEmpty(dataPortalProxyFactory))
                        {
                            dataPortalProxyFactory = "Default";
                        }
                    }

                    return dataPortalProxyFactory;
                }
            }
            set
            {
                lock (syncLock)
                {
                    dataPortalProxyFactory = value;
                }

                DataPortal.ResetProxyFactory();
            }
        }

        internal static string ReadSetting(string key)
        {
            try
            {
                return ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
        }

        #endregion
    }
}
