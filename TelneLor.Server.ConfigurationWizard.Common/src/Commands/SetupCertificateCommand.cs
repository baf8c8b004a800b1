/*
 * Makes sure the server has a certificate in the LocalMachine My and Root stores, recorded in the
 * database, and bound for SSL to CslaPort and to the proxy's web URL port. Execute reads the
 * thumbprint recorded in the database within the state's transaction. It reuses the certificate
 * only when that thumbprint is found in both stores; otherwise it creates a new certificate from
 * the host name and registers it. Either way, the chosen thumbprint is written to
 * ServerSettings.CertificateThumbprint and bound to any port that has no binding. The fields carry
 * what Execute found or created, so Rollback must run on the same instance after Execute.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using TelneLor.Server.Common;
using TelneLor.Server.Configuration.Tools.Certificates;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    internal sealed class SetupCertificateCommand : BaseCommand
    {
        /// <summary>
        /// Certificate found in the My store under the recorded thumbprint. Rollback puts it back
        /// if a new certificate replaced it.
        /// </summary>
        private X509Certificate2 _existingCertInMyStore = null;
        /// <summary>
        /// Root store copy of the recorded certificate. Its presence decides whether Rollback
        /// restores the thumbprint, the database record and the bindings.
        /// </summary>
        private X509Certificate2 _existingCertInRootStore = null;

        /// <summary>
        /// Non-null only when Execute generated a new certificate. Rollback does nothing unless
        /// this is set.
        /// </summary>
        private X509Certificate2 _createdCert = null;

        /// <summary>
        /// Thumbprint read from the database record. It is written by the existence check below and
        /// later restored to the settings by Rollback.
        /// </summary>
        private string _existingCert = string.Empty;

        public SetupCertificateCommand(ConfigurationWizardState state, ISWLogger logger)
            : base(state, logger)
        {
        }

        public override void Execute()
        {
            _log.Info("SetupCertificateCommand: Execute method called.");
            ExecutionSuccess = false;
            string portCertThumbprint = null;
            try
            {
                // When the server component is not installed, no certificate work is done and the
                // command still reports success.
                if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    if (CertificateDatabaseHelper.CheckCertificateExistance(_state.DbConnection, out _existingCert, _state.Transaction))
                    {
                        var certs = CertManagement.GetCertificatesByThumbprint(_existingCert, StoreName.My, StoreLocation.LocalMachine);
                        if (certs != null && certs.Count > 0)
                        {
                            // Only the first certificate matching the thumbprint is kept.
                            _existingCertInMyStore = certs[0];
                        }

                        certs = CertManagement.GetCertificatesByThumbprint(_existingCert, StoreName.Root, StoreLocation.LocalMachine);
                        if (certs != null && certs.Count > 0)
                        {
                            _existingCertInRootStore = certs[0];
                        }

                        if (CertManagement.TryGetCertBindedToPort(_state.ServerSettings.CslaPort, _log, out portCertThumbprint) && !portCertThumbprint.Equals(_existingCert, StringComparison.InvariantCultureIgnoreCase))
                        {
                            CertManagement.RemoveSslBindingByThumbprint(_existingCert, _state.ServerSettings.CslaPort, _log);
                        }
                        // A proxy port that is bound to the recorded certificate is unbound here,
                        // so the check further down finds the port free and binds
                        // CertificateThumbprint to it.
                        if (CertManagement.TryGetCertBindedToPort(_state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log, out portCertThumbprint) && portCertThumbprint.Equals(_existingCert, StringComparison.InvariantCultureIgnoreCase))
                        {
                            CertManagement.RemoveSslBindingByThumbprint(_existingCert, _state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log);
                        }
                    }
                    // The existing certificate is reused only if it is in both stores. For
                    // example, if the thumbprint is found in My but not in Root, a new certificate
                    // is created.
                    if (_existingCertInMyStore == null || _existingCertInRootStore == null)
                    {
                        _createdCert = CertManagement.CreateCert(_state.HostName, _log);
                        // If CreateCert returns null, nothing is added and the thumbprint stays
                        // unchanged. The binding steps below then use whatever
                        // CertificateThumbprint already held.
                        if (_createdCert != null)
                        {
                            // The settings are updated before the stores and the database, so the
                            // binding steps below pick up the new thumbprint.
                            _state.ServerSettings.CertificateThumbprint = _createdCert.Thumbprint;
                            
                            CertManagement.AddCert(_createdCert, StoreName.My, StoreLocation.LocalMachine, _log);
                            CertManagement.AddCert(_createdCert, StoreName.Root, StoreLocation.LocalMachine, _log);
                            CertificateDatabaseHelper.AddCertificate(_state.DbConnection, _createdCert, _log, _state.Transaction);
                            CertManagement.RemoveSslBindingByThumbprint(_existingCert, _state.ServerSettings.CslaPort, _log);
                        }
                    }
                    else
                    {
                        _state.ServerSettings.CertificateThumbprint = _existingCertInRootStore.Thumbprint;
                    }
                    // A binding is added only where the port has none. A port already bound to
                    // some other certificate keeps that binding.
                    if (!CertManagement.TryGetCertBindedToPort(_state.ServerSettings.CslaPort, _log, out portCertThumbprint))
                    {
                        CertManagement.AddSslBindingByThumbprint(_state.ServerSettings.CertificateThumbprint, _state.ServerSettings.CslaPort, _log);
                    }
                    if (!CertManagement.TryGetCertBindedToPort(_state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log, out portCertThumbprint))
                    {
                        CertManagement.AddSslBindingByThumbprint(_state.ServerSettings.CertificateThumbprint, _state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log);
                    }
                    base.Execute();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("SetupCertificateCommand: Exception caught during execute method. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }
            ExecutionSuccess = true;
            _log.Info("SetupCertificateCommand: Execute method called successfully.");
        }

        public override void Rollback()
        {
            _log.Info("SetupCertificateCommand: Rollback method called.");
            string portCertThumbprint = null;
            try
            {
                if (_state.InstalledComponents != null && _state.InstalledComponents.IsServerInstalled)
                {
                    // Rollback has something to undo only when Execute created a certificate. If
                    // the existing one was reused, the stores, the database and the bindings are
                    // left as they are.
                    if (_createdCert != null)
                    {
                        CertManagement.DeleteCert(_createdCert, StoreName.My, StoreLocation.LocalMachine, _log);
                        CertManagement.DeleteCert(_createdCert, StoreName.Root, StoreLocation.LocalMachine, _log);

                        string createdCert = string.Empty;
                        // The database record and the bindings are removed only while the database
                        // still holds the created certificate's thumbprint, so a record that has
                        // since been replaced is left alone.
                        if (CertificateDatabaseHelper.CheckCertificateExistance(_state.DbConnection, out createdCert, _state.Transaction) &&
                            string.Equals(createdCert, _createdCert.Thumbprint, StringComparison.InvariantCultureIgnoreCase))
                        {
                            CertificateDatabaseHelper.RemoveCertificate(_state.DbConnection, _log, _state.Transaction);
                            //Clears ssl bindings of the created cert
                            if (CertManagement.TryGetCertBindedToPort(_state.ServerSettings.CslaPort, _log, out portCertThumbprint) && portCertThumbprint.Equals(_createdCert.Thumbprint, StringComparison.InvariantCultureIgnoreCase))
                            {
                                CertManagement.RemoveSslBindingByThumbprint(_createdCert.Thumbprint, _state.ServerSettings.CslaPort, _log);
                            }
                            if (CertManagement.TryGetCertBindedToPort(_state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log, out portCertThumbprint) && portCertThumbprint.Equals(_createdCert.Thumbprint, StringComparison.InvariantCultureIgnoreCase))
                            {
                                CertManagement.RemoveSslBindingByThumbprint(_createdCert.Thumbprint, _state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log);
                            }
                        }

                        // The previous certificates go back into the stores where Execute found
                        // them.
                        if (_existingCertInMyStore != null)
                        {
                            CertManagement.AddCert(_existingCertInMyStore, StoreName.My, StoreLocation.LocalMachine, _log);
                        }
                        // Only the Root store copy leads to restoring the settings thumbprint, the
                        // database record and the port bindings of the earlier certificate.
                        if (_existingCertInRootStore != null)
                        {
                            _state.ServerSettings.CertificateThumbprint = _existingCert;
                            CertManagement.AddCert(_existingCertInRootStore, StoreName.Root, StoreLocation.LocalMachine, _log);
                            CertificateDatabaseHelper.AddCertificate(_state.DbConnection, _existingCertInRootStore, _log, _state.Transaction);

                            if (!CertManagement.TryGetCertBindedToPort(_state.ServerSettings.CslaPort, _log, out portCertThumbprint))
                            {
                                CertManagement.AddSslBindingByThumbprint(_existingCertInRootStore.Thumbprint, _state.ServerSettings.CslaPort, _log);
                            }
                            if (!CertManagement.TryGetCertBindedToPort(_state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log, out portCertThumbprint))
                            {
                                CertManagement.AddSslBindingByThumbprint(_existingCertInRootStore.Thumbprint, _state.ServerSettings.OtiProxySettings.WebConnectionBaseUrl.Port, _log);
                            }
                        }
                    }
                    base.Rollback();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. The closing success message is written whether
                // or not an exception occurred.
                _log.ErrorFormat("SetupCertificateCommand: Exception caught during rollback method. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace); 
            }
            _log.Info("SetupCertificateCommand: Rollback method called successfully.");
        }
    }
}
