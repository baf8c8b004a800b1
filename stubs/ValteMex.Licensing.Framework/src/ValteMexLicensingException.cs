// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;
using System.Runtime.Serialization;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// Base of every error the licensing client reports, e.g. a product that has no activated
    /// licence on this machine.
    /// </summary>
    [Serializable]
    public class ValteMexLicensingException : Exception
    {
        public ValteMexLicensingException(string message)
            : base(message)
        {
        }

        public ValteMexLicensingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor required because the type is [Serializable].
        /// </summary>
        protected ValteMexLicensingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
