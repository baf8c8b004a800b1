/*
 * Carries a user's answer about an unknown certificate: whether to stop asking again and whether
 * to replace the certificate, both settable after construction.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    public class UnknownCertificateUsageState
    {
        public UnknownCertificateUsageState(bool doNotAskAgain, bool replaceCerificate)
        {
            this.DoNotAskAgain = doNotAskAgain;
            this.ReplaceCerificate = replaceCerificate;
        }
        public bool DoNotAskAgain { get; set; }

        public bool ReplaceCerificate { get; set; }
    }
}
