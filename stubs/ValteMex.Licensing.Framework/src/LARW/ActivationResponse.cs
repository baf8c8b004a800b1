// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
namespace ValteMex.Licensing.Framework.LARW
{
    /// <summary>
    /// Answer to an online activation: the result and the message explaining it.
    /// </summary>
    public class ActivationResponse
    {
        public ActivationResultValues activationResult;

        public string message;

        public ActivationResponse(ActivationResultValues activationResult, string message)
        {
            this.activationResult = activationResult;
            this.message = message;
        }
    }
}
