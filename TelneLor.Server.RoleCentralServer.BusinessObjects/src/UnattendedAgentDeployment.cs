/*
 * Creates, stores and checks the agent deployment download link, and asks the proxy to regenerate
 * deployment packages. Link and package generation run as secured CSLA commands via
 * DataPortal.Execute, and each returns its result through a field of the command that comes back.
 * The generated link is saved to the deployment-link setting, and ValidateDeploymentLinkKey later
 * reads that same setting to check a key. The commands log and swallow exceptions, while
 * validation logs and rethrows.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;
using Csla.Security;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable]
    public class UnattendedAgentDeployment
    {
        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Length of the random key placed after "dl=" in the link.
        /// </summary>
        [NonSerialized]
        private static readonly int linkKeyLength = 8;

        /// <summary>
        /// Filled with the base URL, which ends in "/", and the random key.
        /// </summary>
        [NonSerialized]
        public static readonly string LinkTemplate = "{0}dwnl/advancedDownload.html?dl={1}";

        public static string GenerateDeploymentLink()
        {
            var generateLinkCommand = GenerateDeploymentLinkCommand.GenerateDeploymentLink();
            return generateLinkCommand;
        }

        public static bool GenerateDeploymentPackage(bool forceBind = false)
        {
            var generateDeploymentPackageCommand = GenerateDeploymentPackageCommand.GenerateDeploymentPackage(forceBind);
            return generateDeploymentPackageCommand;
        }

        /// <summary>
        /// The key is whatever follows "dl=" in the stored link: a link ending "?dl=AB12CD34"
        /// splits into the text before and "AB12CD34", and "ab12cd34" also matches because the
        /// comparison ignores case. A stored value without "dl=", or with nothing after it, gives
        /// fewer than two parts and fails. A null key never matches.
        /// </summary>
        public static bool ValidateDeploymentLinkKey(string key)
        {
            try
            {
                var setting = Setting.GetSetting(CommonConstants.OTIProxy_DeploymentLink);
                var splitedLink = setting.Value.Split(new[] { "dl=" }, StringSplitOptions.RemoveEmptyEntries);
                
                if (splitedLink.Count() < 2)
                    return false;

                var realKey = splitedLink[1];
                if (realKey.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                {
                    log.Debug("Deployment key validation passed.");
                    return true;
                }

                log.DebugFormat("Deployment key validation failed for key: {0}.", key);
                return false;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception occured during executing ValidateDeploymentLinkKey of key: '{0}'", key), ex);
                // Unlike the commands, failures here reach the caller after being logged.
                throw;
            }
        }

        [Serializable]
        private sealed class GenerateDeploymentLinkCommand : SecuredCommandBase<GenerateDeploymentLinkCommand>
        {
            /// <summary>
            /// Starts empty, so a failure before the link is formatted returns an empty string.
            /// </summary>
            private string link = string.Empty;

            private GenerateDeploymentLinkCommand() { /* require use of factory method */ }

            public static string GenerateDeploymentLink()
            {
                var command = new GenerateDeploymentLinkCommand();
                // Execute returns the command instance that ran, so the link must be read from the
                // returned object.
                command = DataPortal.Execute(command);
                return command.link;
            }

            protected override void DataPortal_Execute()
            {
                try
                {
                    log.Debug("Executing GenerateDeploymentLinkCommand command.");

                    var setting = Setting.GetSetting(CommonConstants.OtiProxy_WebConnectivityBaseUrl);

                    var baseUrl = setting.Value;
                    // Eight characters drawn from the uppercase letters and digits.
                    var randomKey = StringHelpers.GetRandomKey(linkKeyLength, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
                    // A base URL without a trailing slash gets one, so the template path joins
                    // cleanly.
                    if (!baseUrl.EndsWith("/", StringComparison.InvariantCultureIgnoreCase)) baseUrl += "/";
                    link = string.Format(LinkTemplate, baseUrl, randomKey);

                    var linkSetting = Setting.GetSetting(CommonConstants.OTIProxy_DeploymentLink);

                    linkSetting.Value = link;

                    ((BusinessBase<Setting>)linkSetting).Save();

                    log.InfoFormat("Deployment link has been generated to '{0}'", link);                    
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown, so the caller gets link as it stood; if Save
                    // failed, that is a link that was never stored.
                    log.Error("Exception occured during executing GenerateDeploymentLink", ex);
                }
            }
        }

        [Serializable]
        private sealed class GenerateDeploymentPackageCommand : SecuredCommandBase<GenerateDeploymentPackageCommand>
        {
            private bool success = false;
            private bool forceBind = false;

            private GenerateDeploymentPackageCommand(bool forceBind) { this.forceBind = forceBind; }

            /// <summary>
            /// forceBind is passed on as the message's request to replace the proxy certificate.
            /// </summary>
            public static bool GenerateDeploymentPackage(bool forceBind)
            {
                var command = new GenerateDeploymentPackageCommand(forceBind);
                command = DataPortal.Execute(command);
                return command.success;
            }

            protected override void DataPortal_Execute()
            {
                try
                {
                    log.Debug("Executing GenerateDeploymentPackage command.");

                    // Success means only that the message was handed to the long-poll channel, not
                    // that the proxy built the packages.
                    if (!LongPoll.IsLongPollOffline)
                    {
                        LongPoll.SendMessageToProxy(new LongPoll.RegenerateUnattendedPackageServerMessage() { ForceReplaceProxyCertificate = forceBind });
                        log.DebugFormat("Packages generated successfully with forceBind = {0}.", forceBind);
                        success = true;
                    }
                    else
                    {
                        log.Error("GenerateDeploymentPackage failed. LongPoll is offline.");
                        success = false;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception occured during execution of GenerateDeploymentPackage", ex);
                    success = false;
                }
           }
        }
    }
}
