// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;

namespace ValteMex.Licensing.Framework.Interfaces
{
    /// <summary>
    /// Reads the licences activated for a product on this machine.
    /// </summary>
    public interface ILicenseManagerGen3
    {
        /// <summary>
        /// Returns the product's licences. When none is activated it throws
        /// ProductLicenseNotFoundException if reportMissingLicenseAsNotFound is true, and a
        /// ValteMexLicensingException otherwise.
        /// </summary>
        IProductLicense[] GetLicenses(string productName, Version productVersion, string productVersionSpecification,
            int licenseVersion, DateTime productRtmDate, bool reportMissingLicenseAsNotFound, bool forceOnlineCheck);
    }
}
