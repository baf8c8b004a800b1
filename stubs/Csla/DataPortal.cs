// Stand-in for CSLA .NET's client DataPortal: written from this product's callers; not the library's code.
namespace Csla
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Security;

    using Csla.Core;
    using Csla.DataPortalClient;
    using Csla.Reflection;
    using Csla.Rules;
    using Csla.Server;

    /// <summary>
    /// Client side of the data portal: checks the object-level authorization rules, picks the
    /// proxy (the configured proxy factory, or the in-process portal for [RunLocal] methods)
    /// and hands the call to it. A failure on the server side arrives as a
    /// <see cref="DataPortalException"/>; transport failures pass unchanged.
    /// </summary>
    public static class DataPortal
    {
        private static readonly object syncLock = new object();
        private static readonly Dictionary<string, IDataPortalProxyFactory> factories = new Dictionary<string, IDataPortalProxyFactory>();
        private static readonly DataPortalProxyFactory defaultFactory = new DataPortalProxyFactory();

        #region Create

        /// <summary>Creates a new object through its parameterless DataPortal_Create.</summary>
        public static T Create<T>()
        {
            return (T)Create(typeof(T), EmptyCriteria.Instance);
        }

        /// <summary>Creates a new object through its DataPortal_Create taking the criteria.</summary>
        public static T Create<T>(object criteria)
        {
            return (T)Create(typeof(T), criteria);
        }

        /// <summary>Creates a new object of a type through its DataPortal_Create.</summary>
        public static object Create(Type objectType, object criteria)
        {
            CheckPermission(AuthorizationActions.CreateObject, objectType);
            var method = MethodCaller.FindMethod(objectType, "DataPortal_Create", EmptyCriteria.ToArguments(criteria));
            return Invoke(objectType, method, DataPortalOperations.Create,
                (proxy, context) => proxy.Create(objectType, criteria, context)).ReturnObject;
        }

        #endregion

        #region Fetch

        /// <summary>Fetches an object through its parameterless DataPortal_Fetch.</summary>
        public static T Fetch<T>()
        {
            return (T)Fetch(typeof(T), EmptyCriteria.Instance);
        }

        /// <summary>Fetches an object through its DataPortal_Fetch taking the criteria.</summary>
        public static T Fetch<T>(object criteria)
        {
            return (T)Fetch(typeof(T), criteria);
        }

        /// <summary>Fetches an object of a type through its DataPortal_Fetch.</summary>
        public static object Fetch(Type objectType, object criteria)
        {
            CheckPermission(AuthorizationActions.GetObject, objectType);
            var method = MethodCaller.FindMethod(objectType, "DataPortal_Fetch", EmptyCriteria.ToArguments(criteria));
            return Invoke(objectType, method, DataPortalOperations.Fetch,
                (proxy, context) => proxy.Fetch(objectType, criteria, context)).ReturnObject;
        }

        #endregion

        #region Update / Execute

        /// <summary>
        /// Saves an object (insert, update or delete, as its state says) and returns the saved
        /// object.
        /// </summary>
        public static T Update<T>(T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            var objectType = obj.GetType();
            string methodName;
            var operation = DataPortalOperations.Update;
            var state = obj as IEditableObjectState;
            if (obj is ICommandObject)
            {
                methodName = "DataPortal_Execute";
                operation = DataPortalOperations.Execute;
            }
            else if (state != null && state.IsDeleted)
            {
                CheckPermission(AuthorizationActions.DeleteObject, objectType);
                methodName = "DataPortal_DeleteSelf";
            }
            else if (state != null && state.IsNew)
            {
                CheckPermission(AuthorizationActions.CreateObject, objectType);
                methodName = "DataPortal_Insert";
            }
            else
            {
                CheckPermission(AuthorizationActions.EditObject, objectType);
                methodName = "DataPortal_Update";
            }

            var method = MethodCaller.FindMethod(objectType, methodName, new object[0]);
            return (T)Invoke(objectType, method, operation,
                (proxy, context) => proxy.Update(obj, context)).ReturnObject;
        }

        /// <summary>
        /// Runs a command object where the data portal is, and returns it with its results.
        /// </summary>
        public static T Execute<T>(T obj)
            where T : ICommandObject
        {
            return Update(obj);
        }

        #endregion

        #region Delete

        /// <summary>Deletes an object by criteria through its DataPortal_Delete.</summary>
        public static void Delete<T>(object criteria)
        {
            Delete(typeof(T), criteria);
        }

        /// <summary>Deletes an object of a type by criteria through its DataPortal_Delete.</summary>
        public static void Delete(Type objectType, object criteria)
        {
            CheckPermission(AuthorizationActions.DeleteObject, objectType);
            var method = MethodCaller.FindMethod(objectType, "DataPortal_Delete", EmptyCriteria.ToArguments(criteria));
            Invoke(objectType, method, DataPortalOperations.Delete,
                (proxy, context) => proxy.Delete(objectType, criteria, context));
        }

        #endregion

        #region Child objects

        /// <summary>
        /// Creates a new child object in process through its Child_Create method.
        /// </summary>
        public static T CreateChild<T>(params object[] parameters)
        {
            var obj = MethodCaller.CreateInstance(typeof(T));
            var state = obj as IEditableObjectState;
            if (state != null)
            {
                state.MarkAsChildState();
                state.MarkNewState();
            }

            MethodCaller.CallMethod(obj, "Child_Create", parameters ?? new object[0]);
            return (T)obj;
        }

        /// <summary>
        /// Fetches a child object in process through its Child_Fetch method.
        /// </summary>
        public static T FetchChild<T>(params object[] parameters)
        {
            var obj = MethodCaller.CreateInstance(typeof(T));
            var state = obj as IEditableObjectState;
            var list = obj as IEditableListState;
            if (state != null)
            {
                state.MarkAsChildState();
            }
            else if (list != null)
            {
                list.MarkAsChildState();
            }

            MethodCaller.CallMethod(obj, "Child_Fetch", parameters ?? new object[0]);
            if (state != null)
            {
                state.MarkOldState();
            }

            return (T)obj;
        }

        /// <summary>
        /// Saves a child object in process: Child_DeleteSelf, Child_Insert or Child_Update as
        /// its state says (nothing when it is unchanged); a child list saves its own children.
        /// </summary>
        public static void UpdateChild(object child, params object[] parameters)
        {
            if (child == null)
            {
                return;
            }

            parameters = parameters ?? new object[0];
            var list = child as IEditableListState;
            if (list != null)
            {
                list.UpdateChildren(parameters);
                return;
            }

            var state = child as IEditableObjectState;
            if (state == null)
            {
                MethodCaller.CallMethod(child, "Child_Update", parameters);
                return;
            }

            if (state.IsDeleted)
            {
                if (!state.IsNew)
                {
                    MethodCaller.CallMethod(child, "Child_DeleteSelf", parameters);
                }

                state.MarkNewState();
            }
            else if (state.IsNew)
            {
                MethodCaller.CallMethod(child, "Child_Insert", parameters);
                state.MarkOldState();
            }
            else if (state.IsDirty)
            {
                MethodCaller.CallMethod(child, "Child_Update", parameters);
                state.MarkOldState();
            }
        }

        #endregion

        #region Proxies

        private static void CheckPermission(AuthorizationActions action, Type objectType)
        {
            if (!BusinessRules.HasPermission(action, objectType))
            {
                throw new SecurityException(string.Format(
                    "User not authorized to {0} object type {1}.", action, objectType.Name));
            }
        }

        private static DataPortalResult Invoke(
            Type objectType,
            MethodInfo method,
            DataPortalOperations operation,
            Func<IDataPortalServer, DataPortalContext, DataPortalResult> call)
        {
            var runLocal = method != null && method.IsDefined(typeof(RunLocalAttribute), false);
            IDataPortalProxy proxy = runLocal ? new LocalProxy() : GetProxyFactory().Create(objectType);
            var context = new DataPortalContext(ApplicationContext.User, proxy.IsServerRemote);
            try
            {
                return call(proxy, context);
            }
            catch (Csla.Server.DataPortalException ex)
            {
                var cause = ex.InnerException ?? ex;
                throw new DataPortalException(
                    string.Format("DataPortal.{0} failed ({1})", operation, cause.Message), cause);
            }
        }

        private static IDataPortalProxyFactory GetProxyFactory()
        {
            var factoryName = ApplicationContext.DataPortalProxyFactory;
            if (string.Equals(factoryName, "Default", StringComparison.OrdinalIgnoreCase))
            {
                return defaultFactory;
            }

            lock (syncLock)
            {
                IDataPortalProxyFactory factory;
                if (!factories.TryGetValue(factoryName, out factory))
                {
                    factory = (IDataPortalProxyFactory)MethodCaller.CreateInstance(Type.GetType(factoryName, true, true));
                    factories.Add(factoryName, factory);
                }

                return factory;
            }
        }

        /// <summary>
        /// Makes the proxy factories read the proxy setting again.
        /// </summary>
        internal static void ResetProxyType()
        {
            defaultFactory.ResetProxyType();
            lock (syncLock)
            {
                foreach (var factory in factories.Values)
                {
                    factory.ResetProxyType();
                }
            }
        }

        /// <summary>
        /// Makes the data portal create the proxy factory again.
        /// </summary>
        internal static void ResetProxyFactory()
        {
            lock (syncLock)
            {
                factories.Clear();
            }
        }

        #endregion
    }
}
