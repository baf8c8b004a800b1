// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// The product version a licence is asked for, with an optional specification text.
    /// </summary>
    public class ProductVersionData
    {
        public ProductVersionData(Version version)
            : this(version, string.Empty)
        {
        }

        public ProductVersionData(Version version, string specification)
        {
            if (version == null)
                throw new ArgumentNullException("version");

            Version = version;
            Specification = specification ?? string.Empty;
        }

        public Version Version { get; private set; }

        public string Specification { get; private set; }

        /// <summary>
        /// The version followed by the specification when there is one, e.g. "1.2.3.4 SP1".
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(Specification) ? Version.ToString() : Version + " " + Specification;
        }
    }
}
