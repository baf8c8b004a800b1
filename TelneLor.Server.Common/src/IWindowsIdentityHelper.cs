/*
 * Contract that returns a SID as a string; WindowsIdentityHelper implements it.
 */
namespace TelneLor.Server.Common
{
    public interface IWindowsIdentityHelper
    {
        string GetSid();
    }
}
