using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;

namespace TelneLor.Server.Common
{
	/// <summary>
	/// Provides fault data to a client when a service throws an exception.
	/// </summary>
	public class GenericErrorHandlingBehaviour : IServiceBehavior, IErrorHandler
	{
		#region Constructors

		/// <summary>
		/// The logger is shared by every channel dispatcher this behaviour is attached to.
		/// </summary>
		public GenericErrorHandlingBehaviour(ISWLogger logger)
		{
			this.logger = logger;
		}

		#endregion

		#region Private Fields

		private readonly ISWLogger logger;
		/// <summary>
		/// Stays empty until ApplyDispatchBehavior runs, so errors logged before then show no
		/// service name.
		/// </summary>
		private string serviceName = string.Empty;

		#endregion

		#region IErrorHandler Members

		/// <summary>
		/// Implement to return true to indicate that the channel dispatcher should abort the session,
		/// false when the session should continue e.g. because the error was not due to the session.
		/// </summary>
		public bool HandleError(Exception error)
		{
			// Returning false keeps the session alive after an error.
			return false;
		}

		/// <summary>
		/// Client-facing text is either a HandledException message or a generic resource string;
		/// details of other exceptions only reach the log.
		/// </summary>
		// Each fault names its code: Mono cannot write a fault without one.
		private static readonly FaultCode SenderFaultCode = new FaultCode("Sender");

		public void ProvideFault(Exception error, MessageVersion version, ref Message fault) {
			
			// Faults the service raised itself are left as WCF built them.
			if (error is FaultException) {
                return;
			}

			if (error is HandledException) {
				FaultException handledFaultException = new FaultException(new FaultReason(error.Message), SenderFaultCode);
				MessageFault handledMessageFault = handledFaultException.CreateMessageFault();
				fault = Message.CreateMessage(version, handledMessageFault, handledFaultException.Action);
				return;
			}

			// GetBaseException walks to the innermost exception, so a HandledException wrapped by
			// other layers still passes its message through.
			if (error.GetBaseException() is HandledException) {
				FaultException handledFaultException = new FaultException(new FaultReason(error.GetBaseException().Message), SenderFaultCode);
				MessageFault handledMessageFault = handledFaultException.CreateMessageFault();
				fault = Message.CreateMessage(version, handledMessageFault, handledFaultException.Action);
				return;
			}

			// Get action name.
			// An error outside any operation (a request that reaches no operation) has no context.
			string action = OperationContext.Current?.IncomingMessageHeaders.Action ?? "urn:unknown";
			var uri = new UriBuilder(action);
			string[] actionNameParts = uri.Path.Split('/');
			string actionName = actionNameParts.Last();

			// Log error.
			logger.ErrorFormat("{0}.{1} service - Unexpected error occured. Error: {2}, \r\nStackTrace: {3}", serviceName, actionName, error.Message, error.StackTrace);

			// Provide generic info to client.
			var genericFaultException = new FaultException(new FaultReason(Resources.RoleCentralServer_Common_InternalServerErrorMessage), SenderFaultCode);
			MessageFault messageFault = genericFaultException.CreateMessageFault();
			fault = Message.CreateMessage(version, messageFault, genericFaultException.Action);
		}

		#endregion

		#region IServiceBehavior Members

		public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			// Only the type name is kept, for log messages.
			serviceName = serviceDescription.ServiceType.Name;

			// One instance is registered on every dispatcher, so all endpoints of the host share
			// it.
			foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
			{
				// Add this object as an error handler into the error handling chain.
				channelDispatcher.ErrorHandlers.Add(this);
			}

			System.Diagnostics.Debug.WriteLine(string.Format("Generic error handling applied to {0} service.",
							   serviceName));
		}

		public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
				Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
		{

		}

		public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{

		}

		#endregion
	}
}
