using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

using TelneLor.Server.Common;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.Shared;

namespace TelneLor.Server.ConfigurationWizard.Common.Services
{
    public static partial class PairingClientHelper
    {
        #region Pairing

        /// <summary>
        /// Pairs this central server with a remote component over the component's pairing service:
        /// hands it this server's certificate, the pairing password and this build's version, and
        /// trusts the certificate the component answers with (it goes into the machine's Root
        /// store, from which unpairing removes it again). The success action then records the
        /// pairing in the wizard state. Faults of the service (FaultException of
        /// PairingValidationError) are logged and passed on to the caller.
        /// </summary>
        static void PairInternally<TService>(ConfigurationWizardState state, string pairingPassword, Uri pairingServiceUri, string endPointName,
            Action<WcfServiceChannelWrapper<TService>, ConfigurationWizardState, X509Certificate2, ISWLogger> pairedSuccessAction, ISWLogger logger)
            where TService : class, IPairingServiceBase
        {
            var oldValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
            try
            {
                // The component's certificate is not trusted yet; pairing is what makes it so.
                ServicePointManager.ServerCertificateValidationCallback
                    = (sender, certificate, chain, errors) => true;

                var serverCertificate = CertificateValidation.GetCertificateByThumbprint(state.ServerSettings.CertificateThumbprint, StoreName.My, StoreLocation.LocalMachine);
                if (serverCertificate == null)
                {
                    throw new InvalidOperationException(string.Format("Server certificate [{0}] was not found in the personal store of the machine.", state.ServerSettings.CertificateThumbprint));
                }

                // The component accepts only the version of the common assembly it runs itself.
                var componentVersion = typeof(CertificateValidation).Assembly.GetName().Version;

                using (var proxy = new WcfServiceChannelWrapper<TService>(endPointName, pairingServiceUri, true))
                {
                    logger.InfoFormat("PairInternally - Pairing with [{0}].", pairingServiceUri);

                    var serviceCertificate = ((IPairingServiceBase)proxy.Channel).PairServer(pairingPassword, new X509Certificate2(serverCertificate.RawData), componentVersion);

                    if (serviceCertificate != null)
                    {
                        CertificateValidation.ImportCertificate(serviceCertificate, StoreName.Root, StoreLocation.LocalMachine);
                    }

                    pairedSuccessAction(proxy, state, serviceCertificate, logger);

                    logger.InfoFormat("PairInternally - Paired with [{0}], its certificate is [{1}].", pairingServiceUri,
                        serviceCertificate != null ? serviceCertificate.Thumbprint : string.Empty);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("PairInternally - Exception occured ({0})", ex.Message);
                throw;
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = oldValidationCallback;
            }
        }

        #endregion
    }
}
