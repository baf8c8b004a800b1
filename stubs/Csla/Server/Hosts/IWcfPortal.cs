// Stand-in for CSLA .NET's IWcfPortal service contract: written from this product's callers; not the library's code.
namespace Csla.Server.Hosts
{
    using System.ServiceModel;

    using Csla.Server.Hosts.WcfChannel;

    /// <summary>
    /// WCF contract of the remote data portal. Configure endpoints with
    /// contract="Csla.Server.Hosts.IWcfPortal".
    /// </summary>
    [ServiceContract(Namespace = WcfPortalNamespace.Value)]
    public interface IWcfPortal
    {
        /// <summary>Creates a new object on the server.</summary>
        [OperationContract]
        WcfResponse Create(CreateRequest request);

        /// <summary>Fetches an object on the server.</summary>
        [OperationContract]
        WcfResponse Fetch(FetchRequest request);

        /// <summary>Saves an object or runs a command on the server.</summary>
        [OperationContract]
        WcfResponse Update(UpdateRequest request);

        /// <summary>Deletes an object on the server.</summary>
        [OperationContract]
        WcfResponse Delete(DeleteRequest request);
    }

    internal static class WcfPortalNamespace
    {
        public const string Value = "urn:csla-standin:wcf-data-portal";
    }
}
