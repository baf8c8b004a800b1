/*
 * Base class for central-server services. It supplies the role name, turns errors into typed SOAP
 * faults, and resolves a caller's ticket bytes to a live licensed session. ValidateInputTicket
 * checks the bytes, deserializes them to a Guid, then looks up the session. Each failure goes
 * through ThrowAuthenticationError, so clients receive a FaultException<AuthenticationError>. The
 * base class's general-fault hook is routed the same way.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using TelneLor.Server.Common.Services;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared;
using TelneLor.Server.Strings;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    public abstract class CentralServerServiceBase : ServiceBase<AuthenticationError>
    {
        protected override string ServerRoleName
        {
            get { return "CentralServer"; }
        }

        protected CentralServerServiceBase(ISWLogger logger) : base(logger) { }

        /// <summary>
        /// The fault code is the enum member's name, and the reason text is tagged with the
        /// invariant culture, so the text does not vary with server locale.
        /// </summary>
        protected void ThrowAuthenticationError(string message, AuthenticationErrorCode code = AuthenticationErrorCode.General)
        {
            throw new FaultException<AuthenticationError>(
                new AuthenticationError(code, message),
                new FaultReason(new FaultReasonText(message, CultureInfo.InvariantCulture)),
                new FaultCode(code.ToString()));
        }
        protected void ThrowError<TErrorCodeEnumType>(TErrorCodeEnumType errorCode, string message)
            where TErrorCodeEnumType : struct
        {
            // The enum type name prefixes the member, so an enum X with value Y gives the fault
            // code "X.Y".
            var code = $"{typeof(TErrorCodeEnumType).Name}.{errorCode.ToString()}";
            throw new FaultException<ServerError<TErrorCodeEnumType>>(
                new ServerError<TErrorCodeEnumType>(errorCode, message),
                new FaultReason(new FaultReasonText(message, CultureInfo.InvariantCulture)),
                new FaultCode(code));
        }

        protected LicensedSession ValidateInputTicket(byte[] ticket)
        {
            // Null and empty tickets get the same General code as a ticket that fails to
            // deserialize.
            if (ticket == null || ticket.Length == 0)
            {
                ThrowAuthenticationError(
                    Resources.RoleCentralServer_ValidateTicket_AuthTicketIsImproperlyInitialized,
                    AuthenticationErrorCode.General);
            }

            // The compiler cannot see that the catch always throws, so the variable needs a value
            // here; Guid.Empty is never looked up.
            var ticketID = Guid.Empty;

            try
            {
                ticketID = TicketHelper.DeserializeTicket(ticket);
            }
            catch (ArgumentException aex)
            {
                Logger.Error("CentralServer.ValidateInputTicket - Authentication ticket is corruted.", aex);
                ThrowAuthenticationError(
                    Resources.RoleCentralServer_ValidateTicket_AuthTicketIsImproperlyInitialized,
                    AuthenticationErrorCode.General);
            }

            var session = LicensedSession.GetLicensedSession(ticketID);

            // A missing session gets its own error code, so the client can tell an expired or
            // closed session from a malformed ticket.
            if (session == null)
            {
                Logger.Warn("CentralServer.ValidateInputTicket - Session not found.");
                ThrowAuthenticationError(
                    Resources.DWLIBCODE_AS0_5,
                    AuthenticationErrorCode.SessionHasExpiredOrWasClosedFromAnotherComputer);
            }

            return session;
        }

        /// <summary>
        /// General faults raised by the base class also travel as AuthenticationError faults,
        /// keeping one fault contract for callers.
        /// </summary>
        protected override void ThrowGeneralFaultException(string message)
        {
            ThrowAuthenticationError(message);
        }
    }
}
