/*
 * Holds the process-wide settings cache given to Init, and Instance stays null until Init runs.
 */
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleMobileGateway.Executive
{
    internal sealed class SettingsCache
    {
        public static ISettingsCache Instance { get; private set; }

        public static void Init(ISettingsCache cache)
        {
            Instance = cache;
        }
    }
}
