// Stand-in for CSLA .NET's WcfPortal service: written from this product's callers; not the library's code.
namespace Csla.Server.Hosts
{
    using System;
    using System.ServiceModel;

    using Csla.Server.Hosts.WcfChannel;

    /// <summary>
    /// WCF service of the remote data portal: unpacks each request, runs it through the
    /// server-side <see cref="Csla.Server.DataPortal"/> and packs the result, or the exception
    /// the call ended with, into the response.
    /// </summary>
    /// <remarks>
    /// Host it with a ServiceHost on this type (or a subclass) and an endpoint whose contract
    /// is "Csla.Server.Hosts.IWcfPortal", on any binding (basicHttpBinding, wsHttpBinding,
    /// netTcpBinding ...). Objects travel as serialized graphs inside the messages, so raise
    /// the binding's maxReceivedMessageSize and reader quotas for large objects.
    /// </remarks>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WcfPortal : IWcfPortal
    {
        /// <summary>
        /// Creates a new object on the server.
        /// </summary>
        public WcfResponse Create(CreateRequest request)
        {
            return Run(() => new Csla.Server.DataPortal().Create(request.ObjectType, request.Criteria, request.Context));
        }

        /// <summary>
        /// Fetches an object on the server.
        /// </summary>
        public WcfResponse Fetch(FetchRequest request)
        {
            return Run(() => new Csla.Server.DataPortal().Fetch(request.ObjectType, request.Criteria, request.Context));
        }

        /// <summary>
        /// Saves an object or runs a command on the server.
        /// </summary>
        public WcfResponse Update(UpdateRequest request)
        {
            return Run(() => new Csla.Server.DataPortal().Update(request.Object, request.Context));
        }

        /// <summary>
        /// Deletes an object on the server.
        /// </summary>
        public WcfResponse Delete(DeleteRequest request)
        {
            return Run(() => new Csla.Server.DataPortal().Delete(request.ObjectType, request.Criteria, request.Context));
        }

        private static WcfResponse Run(Func<DataPortalResult> call)
        {
            try
            {
                return new WcfResponse(call());
            }
            catch (Exception ex)
            {
                return new WcfResponse(ex);
            }
        }
    }
}
