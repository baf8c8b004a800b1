// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
namespace ValteMex.Licensing.Framework.LARW
{
    /// <summary>
    /// Outcome of an online activation. Every value but Success is a failure.
    /// </summary>
    public enum ActivationResultValues
    {
        Success = 0,
        InvalidActivationDetails = 1,
        ActivationRefused = 2
    }
}
