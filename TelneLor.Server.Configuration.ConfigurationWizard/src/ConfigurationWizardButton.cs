/*
 * Bit flags for the wizard buttons; each is a power of two, so several can combine in one value.
 */
using System;

namespace TelneLor.Server.Configuration.ConfigurationWizard
{
    [Flags]
    public enum ConfigurationWizardButton
    {
        None = 0,
        Back = 1,
        Next = 2,
        Cancel = 4,
        Finish = 8
    }
}
