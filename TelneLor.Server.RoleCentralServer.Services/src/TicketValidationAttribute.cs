/*
 * Validates a ticket before each WCF operation that carries this attribute. ApplyDispatchBehavior
 * registers the instance as a parameter inspector, so BeforeCall runs ahead of the operation body.
 * BeforeCall scans the inputs for a 20-byte array and deserializes it into a session Guid. It then
 * looks up the licensed session and raises FaultException<AuthenticationError> when any step
 * fails. SetDependencies may inject the logger and the session lookup. Any dependency still unset
 * is filled in lazily by Initialise on the first BeforeCall.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.Strings;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    public class TicketValidationAttribute : Attribute, IOperationBehavior, IParameterInspector
    {
        private ISWLogger logger;
        /// <summary>
        /// Maps a ticket Guid to its licensed session; a null result is treated as "session not
        /// found".
        /// </summary>
        private Func<Guid, ILicensedSession> getLicensedSessionMethod;

        /// <summary>
        /// Sets external dependencies
        /// </summary>
        public void SetDependencies(ISWLogger logger, Func<Guid, ILicensedSession> getLicensedSessionMethod)
        {
            this.logger = logger;
            this.getLicensedSessionMethod = getLicensedSessionMethod;
        }

        /// <summary>
        /// Only byte-array parameters of exactly this length are tried as tickets; arrays of any
        /// other length are skipped without error.
        /// </summary>
        private int validTicketLength = 20;


        public TicketValidationAttribute()
        {
        }

        #region IOperationBehavior Members

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // The same attribute instance handles every call dispatched through this operation, so
            // dependencies set on it persist between calls.
            dispatchOperation.ParameterInspectors.Add(this);
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        #endregion


        public void AfterCall(string operationName, object[] outputs, object returnValue, object correlationState)
        {
        }

        public object BeforeCall(string operationName, object[] inputs)
        {
            // This check runs before Initialise, so it must not touch the logger, which may still
            // be null here.
            if (inputs == null || inputs.Length == 0)
            {
                ThrowAuthenticationError(Resources.RoleCentralServer_ValidateTicket_AuthTicketIsImproperlyInitialized);
            }

            // check if dependencies has been set
            Initialise();

            try
            {
                Guid guidTicket = Guid.Empty;

                // The first 20-byte array that deserializes to a non-empty Guid wins. For example,
                // with inputs {Guid, byte[16], byte[20]} only the third input is tried. A 20-byte
                // array that yields Guid.Empty is skipped so a later parameter can still supply
                // the ticket.
                foreach (var input in inputs)
                {
                    if (input is Byte[])
                    {
                        var buff = (byte[])input;
                        
                        if (buff.Length == validTicketLength)
                        {
                            try
                            {
                                guidTicket = TicketHelper.TryDeserializeTicket(buff);
                                if (guidTicket == Guid.Empty)
                                    continue;

                                break;
                            }
                            catch (ArgumentException aEx)
                            {
                                // A malformed 20-byte ticket ends the scan at once with an
                                // authentication fault; later parameters are not tried.
                                logger.Error("CentralServer.ValidateInputTicket - Authentication ticket is corruted.", aEx);
                                ThrowAuthenticationError(Resources.RoleCentralServer_ValidateTicket_AuthTicketIsImproperlyInitialized);
                            }
                        }
                    }
                }

                // Reached as empty both when no byte array had the right length and when every
                // candidate decoded to Guid.Empty.
                if (guidTicket == Guid.Empty)
                {
                    logger.Error("Ticket not found in input parameters.");
                    ThrowAuthenticationError(Resources.RoleCentralServer_ValidateTicket_AuthTicketIsImproperlyInitialized);
                }

                var licensedSession = getLicensedSessionMethod.Invoke(guidTicket);

                if (licensedSession == null)
                {
                    logger.Warn("CentralServer.ValidateInputTicket - Session not found.");
                    // A distinct error code lets the client tell an expired or remotely closed
                    // session apart from a general authentication failure.
                    ThrowAuthenticationError(Resources.DWLIBCODE_AS0_5, AuthenticationErrorCode.SessionHasExpiredOrWasClosedFromAnotherComputer);
                }
            }
            catch (FaultException<AuthenticationError>)
            {
                // Rethrowing keeps authentication faults raised inside the try from being turned
                // into the internal-server-error fault by the catch below.
                throw;
            }
            catch (Exception exc)
            {
                // Any other exception, for example one thrown by the session lookup, is logged and
                // replaced by a general fault carrying the internal-server-error message.
                logger.Error(string.Format("CentralServer.{0} service - Unexpected error occured.", "AutorizeAttribute"), exc);
                ThrowAuthenticationError(Resources.RoleCentralServer_Common_InternalServerErrorMessage);
            }

            // The correlation state is null; AfterCall ignores it.
            return null;
        }

        private void ThrowAuthenticationError(string message, AuthenticationErrorCode code = AuthenticationErrorCode.General)
        {
            // The fault code is the enum member's name, and the reason text uses the invariant
            // culture. The fault detail carries both the code and the message.
            throw new FaultException<AuthenticationError>(new AuthenticationError(code, message),
                                                          new FaultReason(new FaultReasonText(message,
                                                                                              System.Globalization.
                                                                                                  CultureInfo.
                                                                                                  InvariantCulture)),
                                                          new FaultCode(code.ToString()));
        }


        /// <summary>
        /// Fills only the dependencies that are still unset, so values passed to SetDependencies
        /// take precedence over these defaults.
        /// </summary>
        private void Initialise()
        {
            if (logger == null)
            {
                logger = new SWLogger();
            }

            if (getLicensedSessionMethod == null)
            {
                getLicensedSessionMethod = sessionId =>
                {
                    return LicensedSession.GetLicensedSession(sessionId);
                };
            }
        }
    }
}
