/*
 * Reads settings from the server service's XML configuration file, which is looked up by a
 * relative file name and so is resolved against the process's current directory. Each public
 * method first checks that the file exists, logging an error and returning false if it does not.
 * It then loads the file with external resolution disabled, selects one element by XPath and reads
 * one attribute. Exceptions while loading or reading are logged and turned into a false result.
 */
using System;
using System.IO;
using System.Xml;

using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.Tools.ConfigurationFile
{
    /// <summary>
    /// The ConfigurationFileHelper is used to get data from local TelneLor Server configuration file.
    /// </summary>
    public static class ConfigurationFileHelper
    {
        private static readonly string TelneLorServerConfigurationFile = "TelneLor.Server.Service.exe.config";
        /// <summary>
        /// The leading "//" matches the element anywhere in the document; SelectSingleNode takes
        /// the first match.
        /// </summary>
        private static readonly string TelneLorServerConnectionStringXpath = "//connectionStrings/add[@name='TelneLorDB']";
        private static readonly string TelneLorServerCslaServiceUrlXpath = "//system.serviceModel/services/service[@name='TelneLor.Server.BusinessObjects.SecuredWcfPortal']/host/baseAddresses/add";
        private static readonly string ConnectionStringAttributeName = "connectionString";
        private static readonly string BaseAddressAttributeName = "baseAddress";
        private static readonly string TelneLorForcedWebConnectionBaseUrlXpath = "//appSettings/add[@key='ForcedWebConnectionBaseUrl']";
        private static readonly string ValueAttributeName = "value";

        public static bool TryGetDatabaseConnectionString(ISWLogger logger, out string connectionString)
        {
            connectionString = string.Empty;

            if (!ConfigurationFileExists(logger))
            {
                return false;
            }

            try
            {
                var doc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(TelneLorServerConfigurationFile);

                var node = doc.DocumentElement.SelectSingleNode(TelneLorServerConnectionStringXpath);

                // The assignment inside the condition sets the out value. An attribute that is
                // present but empty leaves connectionString as "" and falls through to return
                // false.
                if (node.Attributes[ConnectionStringAttributeName] != null &&
                        !string.IsNullOrEmpty(connectionString = node.Attributes[ConnectionStringAttributeName].InnerText))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("Exception caught during reading TelneLor Server configuration file. File path: {0}. Exception message: {1}, Stack trace: {2}", TelneLorServerConfigurationFile, ex.Message, ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Shared by both readers, so a missing file is logged once per call and the XML is never
        /// loaded.
        /// </summary>
        private static bool ConfigurationFileExists(ISWLogger logger)
        {
            var fileExists = File.Exists(TelneLorServerConfigurationFile);

            if (!fileExists)
            {
                logger.ErrorFormat("Could not find TelneLor Server configuration file using path: {0}.", TelneLorServerConfigurationFile);
            }

            return fileExists;
        }

        public static bool TryGetForcedWebConnectionBaseUrl(ISWLogger logger, out string url)
        {
            // Null, not empty, signals "not read" for this setting.
            url = null;

            if (!ConfigurationFileExists(logger))
            {
                return false;
            }

            var result = false;

            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(TelneLorServerConfigurationFile);

                if (doc.DocumentElement != null)
                {
                    var node = doc.DocumentElement.SelectSingleNode(TelneLorForcedWebConnectionBaseUrlXpath);

                    // Unlike the connection-string reader, an attribute that is present but empty
                    // counts as success and yields an empty URL.
                    if (node != null && node.Attributes != null && node.Attributes[ValueAttributeName] != null)
                    {
                        url = node.Attributes[ValueAttributeName].InnerText;
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("Exception caught during reading TelneLor Server configuration file. File path: {0}. Exception message: {1}, Stack trace: {2}", TelneLorServerConfigurationFile, ex.Message, ex.StackTrace);
            }

            return result;
        }
    }
}
