// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// A named feature of a licence, e.g. the seat count; MaxValue is its licensed amount.
    /// </summary>
    public class LicenseFeature
    {
        internal LicenseFeature(UInt64 maxValue)
        {
            MaxValue = maxValue;
        }

        public UInt64 MaxValue { get; private set; }
    }
}
