// Stand-in for CSLA .NET's server-side data portal: written from this product's callers; not the library's code.
namespace Csla.Server
{
    using System;

    using Csla.Core;
    using Csla.Reflection;
    using Csla.Security;

    /// <summary>
    /// The server side of the data portal: checks the call with the configured
    /// <see cref="IAuthorizeDataPortal"/>, creates the business object and calls its
    /// DataPortal_XYZ method by reflection, and sets the object's state afterwards.
    /// </summary>
    /// <remarks>
    /// For a remote call the client's user becomes <see cref="ApplicationContext.User"/> for
    /// the duration of the call, and the call gets its own LocalContext.
    /// </remarks>
    public class DataPortal : IDataPortalServer
    {
        private const string AuthorizationProviderKey = "CslaAuthorizationProvider";

        private static readonly object syncLock = new object();
        private static IAuthorizeDataPortal authorizer;

        /// <summary>
        /// Creates a new object through its DataPortal_Create method.
        /// </summary>
        public DataPortalResult Create(Type objectType, object criteria, DataPortalContext context)
        {
            return Run(context, DataPortalOperations.Create, objectType, criteria, () =>
            {
                var obj = MethodCaller.CreateInstance(objectType);
                MethodCaller.CallMethod(obj, "DataPortal_Create", EmptyCriteria.ToArguments(criteria));
                var state = obj as IEditableObjectState;
                if (state != null)
                {
                    state.MarkNewState();
                }

                return new DataPortalResult(obj);
            });
        }

        /// <summary>
        /// Fetches an object through its DataPortal_Fetch method.
        /// </summary>
        public DataPortalResult Fetch(Type objectType, object criteria, DataPortalContext context)
        {
            return Run(context, DataPortalOperations.Fetch, objectType, criteria, () =>
            {
                var obj = MethodCaller.CreateInstance(objectType);
                MethodCaller.CallMethod(obj, "DataPortal_Fetch", EmptyCriteria.ToArguments(criteria));
                var state = obj as IEditableObjectState;
                if (state != null)
                {
                    state.MarkOldState();
                }

                return new DataPortalResult(obj);
            });
        }

        /// <summary>
        /// Saves an object: DataPortal_Execute for a command, else DataPortal_DeleteSelf,
        /// DataPortal_Insert or DataPortal_Update as the object's state says.
        /// </summary>
        public DataPortalResult Update(object obj, DataPortalContext context)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            var operation = obj is ICommandObject ? DataPortalOperations.Execute : DataPortalOperations.Update;
            return Run(context, operation, obj.GetType(), obj, () =>
            {
                if (obj is ICommandObject)
                {
                    MethodCaller.CallMethod(obj, "DataPortal_Execute");
                    return new DataPortalResult(obj);
                }

                var state = obj as IEditableObjectState;
                if (state == null)
                {
                    MethodCaller.CallMethod(obj, "DataPortal_Update");
                    return new DataPortalResult(obj);
                }

                if (state.IsDeleted)
                {
                    if (!state.IsNew)
                    {
                        MethodCaller.CallMethod(obj, "DataPortal_DeleteSelf");
                    }

                    state.MarkNewState();
                }
                else if (state.IsNew)
                {
                    MethodCaller.CallMethod(obj, "DataPortal_Insert");
                    state.MarkOldState();
                }
                else
                {
                    MethodCaller.CallMethod(obj, "DataPortal_Update");
                    state.MarkOldState();
                }

                return new DataPortalResult(obj);
            });
        }

        /// <summary>
        /// Deletes an object by criteria through its DataPortal_Delete method.
        /// </summary>
        public DataPortalResult Delete(Type objectType, object criteria, DataPortalContext context)
        {
            return Run(context, DataPortalOperations.Delete, objectType, criteria, () =>
            {
                var obj = MethodCaller.CreateInstance(objectType);
                MethodCaller.CallMethod(obj, "DataPortal_Delete", EmptyCriteria.ToArguments(criteria));
                return new DataPortalResult();
            });
        }

        /// <summary>
        /// Gets the authorizer named by appSettings "CslaAuthorizationProvider" (none: every
        /// call is allowed).
        /// </summary>
        internal static IAuthorizeDataPortal Authorizer
        {
            get
            {
                lock (syncLock)
                {
                    if (authorizer == null)
                    {
                        var typeName = ApplicationContext.ReadSetting(AuthorizationProviderKey);
                        authorizer = string.IsNullOrEmpty(typeName)
                            ? new NullAuthorizer()
                            : (IAuthorizeDataPortal)MethodCaller.CreateInstance(Type.GetType(typeName, true, true));
                    }

                    return authorizer;
                }
            }
        }

        private static DataPortalResult Run(
            DataPortalContext context,
            DataPortalOperations operation,
            Type objectType,
            object requestObject,
            Func<DataPortalResult> body)
        {
            IDisposable scope = null;
            try
            {
                if (context != null && context.IsRemotePortal)
                {
                    scope = ApplicationContext.BeginServerScope();
                    ApplicationContext.User = context.Principal ?? new UnauthenticatedPrincipal();
                }

                Authorizer.Authorize(new AuthorizeRequest(objectType, requestObject is EmptyCriteria ? null : requestObject, operation));
                return body();
            }
            catch (Exception ex)
            {
                throw new DataPortalException(
                    string.Format("DataPortal.{0} failed ({1})", operation, ex.Message), ex);
            }
            finally
            {
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
        }
    }
}
