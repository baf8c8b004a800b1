using TelneLor.Server.ConfigurationWizard.Common.Commands.Interfaces;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using System;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Base command for all kind of commands.
    /// </summary>
    class BaseCommand : IBaseConfigurationWizardAction, IDisposable
    {
        /// <summary>
        /// Shared wizard state that commands read and mutate; one command's results (such as the
        /// open connection) are seen by the commands that follow.
        /// </summary>
        protected ConfigurationWizardState _state;
        protected ISWLogger _log;
        protected bool _executionSuccess = false;

        /// <summary>
        /// Set false at the start of every Execute override and true only after the try block
        /// completes, so a thrown step leaves it false for the caller to check.
        /// </summary>
        public virtual bool ExecutionSuccess 
        {
            get
            {
                return _executionSuccess;
            }
            set
            {
                _executionSuccess = value;
            }
        }

        /// <summary>
        /// Holds the exception caught by the last failed Execute; Execute overrides log and store
        /// it here instead of rethrowing.
        /// </summary>
        public Exception LastException { get; protected set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configurationWizardState"></param>
        /// <param name="logger"></param>
        internal BaseCommand(ConfigurationWizardState configurationWizardState, ISWLogger logger)
        {
            _state = configurationWizardState;
            _log = logger;
        }

        /// <summary>
        /// Save state. This method should be overried by every child class.
        /// </summary>
        public virtual void SaveState()
        {
        }

        /// <summary>
        /// Execute. This method should be overried by every child class.
        /// </summary>
        public virtual void Execute()
        {
        }

        /// <summary>
        /// Rollback. This method should be overried by every child class.
        /// </summary>
        public virtual void Rollback()
        {
        }

        /// <summary>
        /// Dispose. This method should be overried by every child class.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
