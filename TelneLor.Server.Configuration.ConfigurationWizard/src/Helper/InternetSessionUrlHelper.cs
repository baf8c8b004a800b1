using System;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Configuration.ConfigurationWizard.Steps;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Helper
{
    /// <summary>
    /// Checks an internet session URL typed in the wizard before it is saved.
    /// </summary>
    public static class InternetSessionUrlHelper
    {
        /// <summary>
        /// Checks the port of the URL for a certificate that somebody else bound to it. When there
        /// is one, the user decides: Yes replaces it (its thumbprint comes back in
        /// removeSslCertHash, for the caller to unbind), No keeps it, Cancel means the user will
        /// change the URL by hand and false comes back. A free port, a port holding a certificate
        /// of this product, or one whose certificate is in no store gives true without asking.
        /// </summary>
        public static bool CheckBaseUrlPortChange(IWin32Window owner, ISWLogger logger, string internetSessionUrl, out string removeSslCertHash)
        {
            removeSslCertHash = null;

            Uri uri;
            if (!Uri.TryCreate(internetSessionUrl, UriKind.Absolute, out uri))
            {
                logger.WarnFormat("InternetSessionUrlHelper: URL [{0}] is not an absolute URL; its port is not checked.", internetSessionUrl);
                return true;
            }

            string boundThumbprint;
            if (!CertManagement.TryGetCertBindedToPort(uri.Port, logger, out boundThumbprint))
            {
                return true;
            }

            var boundCertificate = CertManagement.FindCertificateEverywhereByThumbprint(boundThumbprint);
            if (boundCertificate == null || CertManagement.IsCertificateGeneratedByTelneLor(boundCertificate))
            {
                return true;
            }

            using (var form = new ProceedBindCertificateForm(uri.Port, boundCertificate))
            {
                form.IsCancelVisible = true;
                form.IsDoNotShowMeAgainVisible = false;

                var dialogResult = form.ShowDialog(owner);
                logger.DebugFormat("InternetSessionUrlHelper: user decision for certificate [{0}] on port [{1}] is [{2}].", boundThumbprint, uri.Port, dialogResult);

                switch (dialogResult)
                {
                    case DialogResult.Yes:
                        removeSslCertHash = boundThumbprint;
                        return true;
                    case DialogResult.No:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// An internet session URL must be an absolute HTTPS URL: agents reach the internet proxy
        /// over TLS only.
        /// </summary>
        public static bool CheckBaseUrlShemeChange(ISWLogger logger, string internetSessionUrl)
        {
            Uri uri;
            bool result = Uri.TryCreate(internetSessionUrl, UriKind.Absolute, out uri) &&
                          string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);

            if (!result)
            {
                logger.WarnFormat("InternetSessionUrlHelper: URL [{0}] is not an HTTPS URL.", internetSessionUrl);
            }

            return result;
        }
    }
}
