/*
 * Switches the licensing mode of the installed console component, DRS or MRC, to centralized or
 * standalone. Execute applies the mode given at construction, and Rollback applies the opposite
 * one. Both act only when at least one of the two components is installed. When both are
 * installed, only DRS is changed. Centralized mode takes the account, host name and CslaPort from
 * the shared wizard state. Standalone mode passes nulls and a port of zero.
 */
using System;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.Tools.Registry;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    internal sealed class SetConsolesLicensingCommand : BaseCommand
    {
        /// <summary>
        /// The target mode for Execute. Rollback uses the other of the two modes.
        /// </summary>
        private LicenseMode _licenseMode;
        internal SetConsolesLicensingCommand(ConfigurationWizardState state, ISWLogger logger, LicenseMode licenseMode)
            : base(state, logger)
        {
            _licenseMode = licenseMode;
        }
        public override void Execute()
        {
            _log.Info("SetConsolesLicensingCommand: Execute method called.");
            // ExecutionSuccess is cleared first, so any exit through the catch block leaves it
            // false. It becomes true only after the try block finishes.
            ExecutionSuccess = false;

            try
            {
                // If neither component is installed, nothing is changed and base.Execute is
                // skipped, but the command still reports success.
                if (_state.InstalledComponents.IsDrsInstalled == true || _state.InstalledComponents.IsMrcInstalled == true)
                {
                    // Any value other than Centralized or Standalone matches no case. For such a
                    // value no setting changes, yet base.Execute runs and success is reported.
                    switch (_licenseMode)
                    {
                        case LicenseMode.Centralized:                            
                            SetConsolesCentralizedMode();                           
                            break;
                        case LicenseMode.Standalone:
                            SetConsoleStandaloneMode();                            
                            break;
                    }
                    base.Execute();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("SetConsolesLicensingCommand: Exception caught during execute method. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("SetConsolesLicensingCommand: Execute method called successfully.");
        }

        /// <summary>
        /// Rollback does not restore the mode that was set before Execute. It sets the opposite of
        /// _licenseMode: a Centralized command rolls back to standalone, and a Standalone command
        /// rolls back to centralized.
        /// </summary>
        public override void Rollback()
        {
            _log.Info("SetConsolesLicensingCommand: Execute method called.");
            try
            {
                if (_state.InstalledComponents.IsDrsInstalled == true || _state.InstalledComponents.IsMrcInstalled == true)
                {
                    switch (_licenseMode)
                    {
                        case LicenseMode.Centralized:
                            SetConsoleStandaloneMode();
                            break;
                        case LicenseMode.Standalone:
                            SetConsolesCentralizedMode();
                            break;
                    }                   
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here. They are not rethrown, and neither
                // LastException nor ExecutionSuccess is set, so callers cannot tell that the
                // rollback failed.
                _log.ErrorFormat("SetConsolesLicensingCommand: Exception caught during rollback method. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
            }
            _log.Info("SetConsolesLicensingCommand: Rollback method called successfully.");
        }

        /// <summary>
        /// DRS is checked first, so when both components are installed, only DRS is set. Standalone
        /// mode needs no account, host or port, so it passes nulls and zero.
        /// </summary>
        private void SetConsoleStandaloneMode()
        {
            if (_state.InstalledComponents.IsDrsInstalled)                
                InstalledComponentsHelper.SetupDrsLicensingMode(LicenseMode.Standalone, _log, null, null, null, 0);
            else if (_state.InstalledComponents.IsMrcInstalled)
                InstalledComponentsHelper.SetupMrcLicensingMode(LicenseMode.Standalone, _log, null, null, null, 0);
        }
        /// <summary>
        /// The account name, password, host name and CslaPort must already be filled in the wizard
        /// state, because they are passed unchanged to the licensing setup.
        /// </summary>
        private void SetConsolesCentralizedMode()
        {
            if (_state.InstalledComponents.IsDrsInstalled)
                InstalledComponentsHelper.SetupDrsLicensingMode(LicenseMode.Centralized, _log, _state.ServerSettings.UserAccount.UserName, _state.ServerSettings.UserAccount.Password, _state.HostName, _state.ServerSettings.CslaPort);
            else if (_state.InstalledComponents.IsMrcInstalled)
                InstalledComponentsHelper.SetupMrcLicensingMode(LicenseMode.Centralized, _log, _state.ServerSettings.UserAccount.UserName, _state.ServerSettings.UserAccount.Password, _state.HostName, _state.ServerSettings.CslaPort);            
        }
    }
}
