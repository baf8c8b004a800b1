using System;
using System.ServiceModel;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;

namespace TelneLor.Server.Common.Services
{
    /// <summary>
    /// Provides support for exposing operations for service calls. This class must be inherited.
    /// </summary>
    /// <typeparam name="TFaultExceptionDetail">Type of detail information is used wrapping exceptions by FaultException&lt;TFaultExceptionDetail&gt;</typeparam>
    public abstract class ServiceBase<TFaultExceptionDetail>
    {
        protected abstract string ServerRoleName { get; }

        protected ISWLogger Logger { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ServiceBase&lt;TFaultExceptionDetail&gt;. For logging method name is used.
        /// </summary>
        /// <param name="logger"></param>
        protected ServiceBase(ISWLogger logger)
        {
            this.Logger = logger;
        }

        /// <summary>
        /// Executes the given <paramref name="method"/> and wraps all possible exceptions to WCF FaultException
        /// </summary>
        /// <param name="methodName">Surrounded method name is used for logging.</param>
        /// <param name="method">Method to be executed.</param>
        [Obsolete("A generic error handling behaviour is applied to the service that removes necessity in wrapping operation method body with this method.")]
        protected void WrapExceptions(string methodName, Action method)
        {
            try
            {
                method();
            }
            catch (FaultException<TFaultExceptionDetail>)
            {
                throw;
            }
            catch(HandledException ex)
            {
                ThrowGeneralFaultException(ex.Message);
            }
            catch (Exception ex)
            {
                // A HandledException wrapped inside another exception keeps its own message;
                // ThrowGeneralFaultException is expected to throw, otherwise the generic fault
                // below follows.
                if (ex.GetBaseException() is HandledException)
                {
                    ThrowGeneralFaultException(ex.GetBaseException().Message);
                }
                Logger.ErrorFormat("{0}.{1} service - Unexpected error occured. Error: {2}, StackTrace: {3}", 
                    ServerRoleName, methodName, ex.Message, ex.StackTrace);

                ThrowGeneralFaultException(Resources.RoleCentralServer_Common_InternalServerErrorMessage);
            }
        }

        /// <summary>
        /// Implementations must throw; if one returns, WrapExceptions finishes as though the call
        /// succeeded.
        /// </summary>
        protected abstract void ThrowGeneralFaultException(string message);
    }
}
