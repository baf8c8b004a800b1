using System;
using Microsoft.Win32;

namespace TelneLor.Server.Common.Credentials
{
    /// <summary>
    /// Connection presets of the administration console. A preset is a registry key of the current
    /// user holding one value named after the server port whose data is the server address, and
    /// the authentication type under UserAuthenticationTypeName; its user name and password are a
    /// ManagedCredential named after the preset.
    /// </summary>
    public static class PresetsFunctionality
    {
        /// <summary>
        /// Values match the option indexes of the console's login form.
        /// </summary>
        public enum UserAuthenticationType
        {
            WindowsAuthenticationType = 0,
            TelnelorAuthenticationType = 1,
            /// <summary>
            /// The central server's own administrator account, a product account login.
            /// </summary>
            TypeCentralServer = TelnelorAuthenticationType
        }

        /// <summary>
        /// Key of the last connection that logged in successfully.
        /// </summary>
        public const string CurrentUserStorageLoginKey = @"Software\TelneLor\Server\AdminConsole\LastValidConnection";

        /// <summary>
        /// Key under which each named preset has its own subkey.
        /// </summary>
        public const string CurrentUserStoragePresetKey = @"Software\TelneLor\Server\AdminConsole\Presets";

        /// <summary>
        /// Credential name of the last connection that logged in successfully.
        /// </summary>
        public const string LastValidPreset = "LastValidPreset";

        public const string UserAuthenticationTypeName = "UserAuthenticationType";

        /// <summary>
        /// Stores the credentials under valueName and replaces the registry key applicationKey with
        /// the server, port and authentication type. The password is asked for only here.
        /// </summary>
        public static void StorePreset(string applicationKey, string valueName, string adminUsername, Func<string> adminPasswordPlainText,
            string serverAddress, string serverPort, UserAuthenticationType userType)
        {
            if (string.IsNullOrEmpty(applicationKey))
            {
                throw new ArgumentException("Parameter 'applicationKey' has to be set.");
            }

            if (adminPasswordPlainText == null)
            {
                throw new ArgumentNullException("adminPasswordPlainText");
            }

            new ManagedCredential(valueName).Write(adminUsername, adminPasswordPlainText());

            // The key holds a single preset, so values of an earlier server port go with it.
            Registry.CurrentUser.DeleteSubKeyTree(applicationKey, false);
            using (RegistryKey presetKey = Registry.CurrentUser.CreateSubKey(applicationKey))
            {
                presetKey.SetValue(serverPort, serverAddress ?? string.Empty, RegistryValueKind.String);
                presetKey.SetValue(UserAuthenticationTypeName, (int)userType, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Removes the credentials stored under valueName and the registry key applicationKey.
        /// </summary>
        public static void DeletePreset(string applicationKey, string valueName)
        {
            new ManagedCredential(valueName).Delete();
            Registry.CurrentUser.DeleteSubKeyTree(applicationKey, false);
        }
    }
}
