// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;
using System.Runtime.Serialization;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// Thrown by a licence lookup that was asked to report a missing licence as "not found".
    /// </summary>
    [Serializable]
    public class ProductLicenseNotFoundException : ValteMexLicensingException
    {
        public ProductLicenseNotFoundException(string productName, int licenseVersion)
            : base(string.Format("No licence has been found for product '{0}' (licence version {1}).", productName, licenseVersion))
        {
            ProductName = productName;
            LicenseVersion = licenseVersion;
        }

        /// <summary>
        /// Deserialization constructor required because the type is [Serializable].
        /// </summary>
        protected ProductLicenseNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string ProductName { get; private set; }

        public int LicenseVersion { get; private set; }
    }
}
