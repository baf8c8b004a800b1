// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// One activated licence of a product as the licence server reports it.
    /// </summary>
    public interface IProductLicense
    {
        string DisplayName { get; }

        LicenseType LicenseType { get; }

        string ActivationKey { get; }

        string CustomerId { get; }

        DateTime Expiration { get; }

        int ExpirationDaysLeft { get; }

        DateTime MaintenanceExpiration { get; }

        /// <summary>
        /// Throws FeatureNotAvailableException when the licence does not carry the feature.
        /// </summary>
        LicenseFeature GetFeature(string featureName);
    }
}
