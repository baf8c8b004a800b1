// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;
using System.Windows.Forms;
using ValteMex.Licensing.Framework.Interfaces;
using ValteMex.Licensing.Framework.LARW;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// Client of the licence server. The licence server always refuses: no activation ever
    /// succeeds, so no product ever has a licence, whatever the arguments, settings or dates.
    /// </summary>
    public class LicenseManager : ILicenseManagerGen3
    {
        private static readonly LicenseManager _instance = new LicenseManager();

        private LicenseManager()
        {
        }

        /// <summary>
        /// The process-wide licence manager.
        /// </summary>
        public static ILicenseManagerGen3 GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Never returns: with no activated licence it throws ProductLicenseNotFoundException when
        /// reportMissingLicenseAsNotFound is true, and a ValteMexLicensingException otherwise. An
        /// online check finds nothing either, since the licence server refuses every product.
        /// </summary>
        public IProductLicense[] GetLicenses(string productName, Version productVersion, string productVersionSpecification,
            int licenseVersion, DateTime productRtmDate, bool reportMissingLicenseAsNotFound, bool forceOnlineCheck)
        {
            if (string.IsNullOrEmpty(productName))
                throw new ArgumentException("A product name is required.", "productName");
            if (productVersion == null)
                throw new ArgumentNullException("productVersion");

            if (reportMissingLicenseAsNotFound)
                throw new ProductLicenseNotFoundException(productName, licenseVersion);

            throw new ValteMexLicensingException(string.Format(
                "Product '{0}' {1} (licence version {2}) has no activated licence on this machine{3}.",
                productName, new ProductVersionData(productVersion, productVersionSpecification), licenseVersion,
                forceOnlineCheck ? " and the licence server reports none" : string.Empty));
        }

        /// <summary>
        /// A dialog that collects the activation details for the product and sends them to
        /// ActivateLicenseOnline when the user presses OK.
        /// </summary>
        public static Form GetActivationWizard(string productName, ProductVersionData productVersion, int licenseVersion, DateTime productRtmDate)
        {
            if (string.IsNullOrEmpty(productName))
                throw new ArgumentException("A product name is required.", "productName");
            if (productVersion == null)
                throw new ArgumentNullException("productVersion");

            return new ActivationWizardForm(productName, productVersion, licenseVersion, productRtmDate);
        }

        /// <summary>
        /// Checks the details and asks the licence server to activate them. The licence server
        /// refuses every activation, so the result is always a failure with a message: incomplete
        /// details give InvalidActivationDetails, complete ones ActivationRefused.
        /// </summary>
        public static ActivationResponse ActivateLicenseOnline(ActivationDetails details)
        {
            if (details == null)
                throw new ArgumentNullException("details");

            string problem = FindDetailsProblem(details);
            if (problem != null)
                return new ActivationResponse(ActivationResultValues.InvalidActivationDetails, problem);

            string route = (details.Proxy != null && details.Proxy.UseProxy)
                ? string.Format(" (through proxy {0}:{1})", details.Proxy.Hostname, details.Proxy.Port == 0 ? 80 : details.Proxy.Port)
                : string.Empty;

            return new ActivationResponse(ActivationResultValues.ActivationRefused, string.Format(
                "The licence server{0} refused to activate product '{1}' {2} (licence version {3}). No licence was activated.",
                route, details.ProductName, details.ProductVersion, details.LicenseVersion));
        }

        /// <summary>
        /// Returns what is missing or malformed in the details, or null when they are complete.
        /// </summary>
        private static string FindDetailsProblem(ActivationDetails details)
        {
            if (string.IsNullOrEmpty(details.ProductName) || details.ProductVersion == null)
                return "The product to activate is not specified.";
            if (string.IsNullOrEmpty(details.ActivationKey) || details.ActivationKey.Trim().Length == 0)
                return "No activation key has been entered.";
            if (details.AmountToActivate < 0)
                return "The amount to activate cannot be negative.";

            if (details.Proxy != null && details.Proxy.UseProxy)
            {
                if (string.IsNullOrEmpty(details.Proxy.Hostname) || details.Proxy.Hostname.Trim().Length == 0)
                    return "The proxy is enabled but no proxy address has been entered.";
                if (details.Proxy.Port < 0 || details.Proxy.Port > 65535)
                    return string.Format("The proxy port {0} is not between 0 and 65535.", details.Proxy.Port);
            }

            return null;
        }
    }
}
