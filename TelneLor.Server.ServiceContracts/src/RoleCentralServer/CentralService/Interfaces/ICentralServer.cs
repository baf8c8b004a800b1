/*
 * Declares the central server's client operations. Authenticate returns a ticket, and later calls
 * pass that ticket back: refresh, close, acquiring and ending an OTI session, and changing the
 * password. SessionMode.NotAllowed means WCF keeps no session, so each call stands alone and the
 * ticket is the only state that links them. Only the first three operations declare
 * AuthenticationError faults.
 */
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

namespace TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.Interfaces
{
    [ServiceContract(SessionMode = SessionMode.NotAllowed, Namespace = Constants.DefaultContractNamespace)]
    public interface ICentralServer
    {
        /// <summary>
        /// Authenticates user
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(AuthenticationError))]
        AuthenticateOutput Authenticate(AuthenticateInput input);

        /// <summary>
        /// Refreshes Authentication ticket
        /// </summary>
        /// <param name="ticket"></param>
        [FaultContract(typeof(AuthenticationError))]
        [OperationContract]
        void RefreshAuthenticationTicket(byte[] ticket);

        /// <summary>
        /// Closes Authentication ticket to release server resources
        /// </summary>
        /// <param name="ticket"></param>
        [OperationContract]
        [FaultContract(typeof(AuthenticationError))]
        void CloseAuthenticationTicket(byte[] ticket);

        /// <summary>
        /// This operation and those below declare no FaultContract, so no typed fault is part of
        /// their contract.
        /// </summary>
        [OperationContract]
        SessionInformation AcquireOtiSession(string userName, byte[] ticket);

        [OperationContract]
        void TerminateOtiSession(string sessionId, byte[] ticket);
        
        [OperationContract]
        void ChangePassword(byte[] ticket, string loginName, string currentPassword, string newPassword);

        [OperationContract]
        int GetInterfaceVersion();
    }
}
