// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;
using System.Runtime.Serialization;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// Thrown by IProductLicense.GetFeature when the licence does not carry the named feature.
    /// </summary>
    [Serializable]
    public class FeatureNotAvailableException : ValteMexLicensingException
    {
        public FeatureNotAvailableException(string featureName)
            : base(string.Format("The licence does not carry the feature '{0}'.", featureName))
        {
        }

        /// <summary>
        /// Deserialization constructor required because the type is [Serializable].
        /// </summary>
        protected FeatureNotAvailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
