/*
 * Base pairing operations. PairServer takes a pairing password, a client certificate and a
 * component version and returns a certificate, UnpairServer reverses the pairing, and two checks
 * test reachability with or without the password. Only PairServer and UnpairServer declare
 * PairingValidationError faults.
 */
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

namespace TelneLor.Server.ServiceContracts.Shared
{
    [ServiceContract(Namespace = Constants.DefaultContractNamespace, SessionMode = SessionMode.NotAllowed)]
    public interface IPairingServiceBase
    {
        [OperationContract]
        [FaultContract(typeof(PairingValidationError))]
        X509Certificate2 PairServer(string pairingPassword, X509Certificate2 clientcertificate, Version componentVersion);

        [OperationContract]
        bool CheckConnectionWithPassword(string pairingPassword);

        // Checks if Pairing Server is alive and serves pairing requests
        [OperationContract]
        bool CheckConnectivity();

        [OperationContract]
        [FaultContract(typeof(PairingValidationError))]
        string UnpairServer(string pairingPassword);
    }
}
