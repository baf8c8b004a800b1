// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// Kind of a product licence. None is the default value, so an unset type never counts as
    /// commercial. LICENSED_COMMERCIAL has the number of the product's own Commercial licence type.
    /// </summary>
    public enum LicenseType
    {
        None = 0,
        LICENSED_COMMERCIAL = 4,
        LICENSED_MAINTENANCE = 5
    }
}
