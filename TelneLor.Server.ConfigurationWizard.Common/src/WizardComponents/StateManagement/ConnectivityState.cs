namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    /// <summary>
    /// States of the agents' connectivity check of the internet session URL, as the internet proxy
    /// stores them in its agent connectivity setting: the pingback status code of the last check,
    /// 0 while none has been made.
    /// </summary>
    public enum ConnectivityState
    {
        NotTested = 0,
        Passed = 1
    }
}
