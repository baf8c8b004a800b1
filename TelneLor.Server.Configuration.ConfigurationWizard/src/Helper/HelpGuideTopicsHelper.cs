using System;
using System.IO;
using System.Reflection;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Helper
{
    /// <summary>
    /// Where the wizard's help guide is and which of its topics each page opens. The guide is a
    /// compiled help file beside the wizard; each topic is a page of it.
    /// </summary>
    public static class HelpGuideTopicsHelper
    {
        private const string HelperGuideFileName = "ConfigurationWizard.chm";

        public static string GetHelperGuidePath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), HelperGuideFileName);
        }

        public static string GetIwouldLikeKnowMoreHelpTopic()
        {
            return "ConfigurationWizard.htm";
        }

        public static string GetCentralServerHelpTopic()
        {
            return "CentralServer.htm";
        }

        public static string GetInternetProxyHelpTopic()
        {
            return "InternetProxy.htm";
        }

        public static string GetMobileGatewayHelpTopic()
        {
            return "MobileGateway.htm";
        }

        public static string GetComponentPairingTopic()
        {
            return "ComponentPairing.htm";
        }

        public static string GetAboultDefaultAccount()
        {
            return "DefaultAccounts.htm";
        }

        public static string GetHelpMeSetRightURL()
        {
            return "InternetSessionUrl.htm";
        }

        public static string GetHelpMeSetThisUp()
        {
            return "InternetSessionUrlSetup.htm";
        }

        public static string GetHelpMeWithFirewallSettings()
        {
            return "FirewallSettings.htm";
        }

        public static string GetWhyShouldITestConnection()
        {
            return "InternetSessionUrlTest.htm";
        }

        public static string GetIpV6HelpTopic()
        {
            return "IPv6.htm";
        }

        public static string GetVersionMatchingHelpTopic()
        {
            return "ComponentVersions.htm";
        }
    }
}
