/*
 * Builds unattended agent installers for every MSI in the static-content binary folder.
 * RegenerateUnattendedData builds a protobuf install config holding the proxy URL, the central
 * server URL and two certificates, and compares it with the copy saved on disk. Only when the
 * config differs does it rebuild everything: it clears old outputs, sends the new bytes to the
 * central server, writes one MSI transform per MSI carrying the config, zips each MSI with its
 * transform into a self-extracting EXE, and finally saves the config. GeneratePackages depends on
 * the transform file names that GenerateMSTs produces. Every path is resolved through
 * FileHelper.UpdatePathToInstalledPath.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Chilkat;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.RoleOTIProxy.Common.SignalR;
using Microsoft.Deployment.WindowsInstaller.Linq;
using ProtoBuf;

namespace TelneLor.Server.RoleOTIProxy.Executive
{
    /// <summary>
    /// All members are static and no instance state is kept; the only state shared between calls is
    /// the set of files on disk, above all the saved install file.
    /// </summary>
    public class UnattendedPackageGenerator
    {

        /// <summary>
        /// One logger shared by all the static methods.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Relative folder scanned for *.msi files; each MSI found there gets its own transform and
        /// EXE.
        /// </summary>
        private const string AgentsMSIPath = @"WebServerStaticContent\binary";

        /// <summary>
        /// MSI property that must already exist in each MSI; GenerateMSTs sets it to the base64 of
        /// the install config bytes.
        /// </summary>
        private const string MSIPropertyNameUnattendedAgentConfigData = "UnattendedAgentConfigData";

        /// <summary>
        /// Second MSI property that must already exist; GenerateMSTs sets it to the enabled value
        /// below.
        /// </summary>
        private const string MSIPropertyNameUnattendedSupport = "UnattendedSupport";

        private const string MSIPropertyValueUnattendedSupportEnabled = "TRUE";

        /// <summary>
        /// Transform names are built as prefix + MSI base name + ".mst", so Agent.msi maps to
        /// transform_Agent.mst; GeneratePackages and DeleteUnattendedData rebuild the same name.
        /// </summary>
        private const string TransformFilePrefix = "transform_";

        /// <summary>
        /// One fixed temp name is reused for every MSI in the loop. Each iteration overwrites it
        /// and deletes it afterwards.
        /// </summary>
        private const string TempMSIPath = "temp_msi.msi";
        
        /// <summary>
        /// Like the temp MSI, one zip path is reused and deleted after each package is built.
        /// </summary>
        private const string TempZipPath = "temp_xx.zip";

        private const string PackageIcoPath = "MRC Client Agent.ico";

        private const string SelfExtractPath = "zipTemplate.xml";

        /// <summary>
        /// Format placeholders are {0} the output EXE, {1} the zip to embed, {2} the MSI to run
        /// after extraction, and {3} the icon file; GeneratePackages fills them in that order.
        /// </summary>
        private const string SelfExtractTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                                                   "\r\n<Zip2SecureExe>" +
                                                   "\r\n    <PublisherName>ValteMex Worldwide, LLC.</PublisherName>" +
                                                   "\r\n    <PublisherUrl>http://www.valtemex.com/</PublisherUrl>" +
                                                   "\r\n    <ExeFile>{0}</ExeFile>" +
                                                   "\r\n    <ZipFile>{1}</ZipFile>" +
                                                   "\r\n    <Password />" +
                                                   "\r\n    <SfxConfig>" +
                                                   "\r\n        <AutoTemp>1</AutoTemp>" +
                                                   "\r\n        <DeleteAfterSetup>0</DeleteAfterSetup>" +
                                                   "\r\n        <ShowFin>0</ShowFin>" +
                                                   "\r\n        <ShowMain>0</ShowMain>" +
                                                   "\r\n        <ShowProgress>0</ShowProgress>" +
                                                   "\r\n        <WaitForSetup>1</WaitForSetup>" +
                                                   "\r\n        <Encryption>0</Encryption>" +
                                                   "\r\n        <KeyLength>128</KeyLength>" +
                                                   "\r\n        <VersionCreatedBy>14.4.0</VersionCreatedBy>" +
                                                   "\r\n        <SetupExe>{2}</SetupExe>" +
                                                   "\r\n        <UnzipDir />" +
                                                   "\r\n        <DefaultDir />" +
                                                   "\r\n        <IconFile>{3}</IconFile>" +
                                                   "\r\n        <Cleanup>1</Cleanup>" +
                                                   "\r\n    </SfxConfig>" +
                                                   "\r\n</Zip2SecureExe>";

        /// <summary>
        /// The trailing backslash matters because file names are appended by plain string
        /// concatenation rather than Path.Combine.
        /// </summary>
        private const string MstPath = @"WebServerStaticContent\binary\Remote Configuration\";

        /// <summary>
        /// Regenerates MST (Transforms) and regenerates unattended package according to persistent settings
        /// </summary>
        public static void RegenerateUnattendedData(ISettingsCache _settingsCache, X509Certificate2 rootCAPublic, X509Certificate2 installTime)
        {
            // Any failure below is logged, clears all generated files and is rethrown, so a later
            // call finds no saved install file and rebuilds from scratch.
            try
            {
                // retrieve gateaway url
                var configProvider = new SignalRServerConfigurationSettingsProvider(_settingsCache);

                // generate package into memory
                byte[] installFileData;
                // The endpoint is the gateway address followed by only the path part of
                // UnattendedUri. A change in either one alters RemoteProxyUrl and forces a full
                // rebuild.
                bool isFileChanged = GenerateInstallFile(new Uri(configProvider.Uri + configProvider.UnattendedUri.AbsolutePath), rootCAPublic, installTime, out installFileData);

                // The steps run in a fixed order. Old files are removed first, and the MSTs must
                // exist before GeneratePackages zips them. The install file is saved last, so its
                // presence means the earlier steps finished.
                if (isFileChanged)
                {
                    // Delete old Unattended files
                    DeleteUnattendedData();

                    // send new install config file to Central Server
                    SendInstallFileToCS(installFileData);

                    // Regenerate MSTs with new installation config data
                    GenerateMSTs(installFileData);

                    // Create exe with new install config file and mst
                    GeneratePackages();

                    // Save new install config file
                    File.WriteAllBytes(FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath),
                        installFileData);
                    // Both the log and the saved file resolve the same install path through
                    // FileHelper.
                    _log.InfoFormat("Unattended install file has been generated and saved as {0}.",
                        FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath));
                }
                else
                {
                    // When nothing changed, installFileData holds the bytes read back from disk,
                    // and they are sent again so the central server still receives the current
                    // config.
                    SendInstallFileToCS(installFileData);
                }
            }
            catch (Exception e)
            {
                // The exception text is logged in full before cleanup.
                _log.WarnFormat("Error in regenerating unattended data: {0}", e);

                // Removes the install file along with partial MSTs and EXEs, so no half-built set
                // is left looking current.
                DeleteUnattendedData();
                // Also writes to the event log, then the exception is rethrown to the caller.
                EventLogger.Instance.LogError("Error occurs during generating unattended installers on proxy. For more information check TelneLor logs.", EventLogger.EventId.ProxyUnattendedGenerationError);

                // Rethrow keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Deletes the corrupted unattended data.
        /// </summary>
        public static void DeleteCorruptedUnattendedData()
        {
            // RegenerateUnattendedData saves the install file only after all MSTs and EXEs are
            // built, so its absence means any remaining outputs may come from an unfinished run.
            try
            {
                // UnattendedInstallFile has been erased unexpectedly. 
                // This can be caused by unexpected computer reboot. 
                // Other unattended files are fragments of old configuration.
                // We have to delete them.
                if (!File.Exists(FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath)))
                {
                    // The logged name is the unresolved constant, not the installed path that was
                    // checked.
                    _log.WarnFormat("Unable to find UnattendedInstallFile (file {0}). This can be caused by unexpected computer reboot.", CommonConstants.UnattendedInstallFilePath);
                    // Clears every output so the next regeneration starts with no old config to
                    // compare against.
                    DeleteUnattendedData();
                }
            }
            catch (Exception e)
            {
                // Failures here are only logged and not rethrown, unlike in
                // RegenerateUnattendedData.
                _log.WarnFormat("Error in deletion corrupted unattended files {0}", e);
            }
        }

        /// <summary>
        /// Deletes the unattended data.
        /// </summary>
        public static void DeleteUnattendedData()
        {
            // Each deletion is attempted separately, so one locked or missing file does not stop
            // the rest.
            _log.Info("Deleting non actual unattended files.");
            // These three paths are always queued, even if the folder scan below fails.
            var locations = new List<string>
                                {
                                    FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath),
                                    FileHelper.UpdatePathToInstalledPath(TempMSIPath),
                                    FileHelper.UpdatePathToInstalledPath(TempZipPath)
                                };

            // If the MSI folder cannot be enumerated, only the paths added so far are deleted.
            try
            {
                // create list with old Unattended files
                foreach (var agentFile in Directory.EnumerateFiles(FileHelper.UpdatePathToInstalledPath(AgentsMSIPath), "*.msi"))
                {
                    // The transform name matches the one GenerateMSTs writes for the same MSI.
                    locations.Add(FileHelper.UpdatePathToInstalledPath(MstPath + TransformFilePrefix + Path.GetFileNameWithoutExtension(agentFile) + ".mst"));
                    // The EXE sits next to its MSI with the same base name, as GeneratePackages
                    // writes it.
                    locations.Add(FileHelper.UpdatePathToInstalledPath(Path.Combine(Path.GetDirectoryName(agentFile), Path.GetFileNameWithoutExtension(agentFile) + ".exe")));
                }
            }
            catch (Exception e)
            {
                _log.Warn("Error in preparation list to delete: " + e);
            }

            // delete files
            foreach (var location in locations)
            {
                // File.Delete does not throw for a file that does not exist, so missing outputs
                // pass quietly; other errors are logged and skipped.
                try
                {
                    _log.Debug("Deleting file " + location);
                    // The three fixed paths and the per-MSI paths are all deleted here.
                    File.Delete(location);
                }
                catch (Exception e)
                {
                    _log.WarnFormat("Error in deletion file {0} : {1}", location, e);
                }
            }
        }

        /// <summary>
        /// Sends the install file bytes to the central server over the long-poll channel.
        /// </summary>
        private static void SendInstallFileToCS(byte[] installFileData)
        {
            // Wait blocks until the send task finishes; a faulted task surfaces here as an
            // exception and is rethrown.
            try
            {
                _log.Info("Sending unattended install file to server.");
                // On the changed path this runs after the old files are deleted and before the
                // MSTs are built, so a failed send leaves no packages behind.
                LongPoll.SendMessageToCentralServer(new LongPoll.UnattendedInstallFileChangedProxyMessage() { FileData = installFileData })
                    .Wait();
            }
            catch (Exception e)
            {
                // Rethrown after logging so RegenerateUnattendedData can run its cleanup.
                _log.ErrorFormat("Error during sending UnattendedInstallFileChangedProxyMessage on OnInitialConnect: {0}", e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Generates config file installFile.dat. 
        /// </summary>
        /// <param name="proxyIP">The proxy IP.</param>
        /// <param name="rootCAPublic">RootCA public certificate</param>
        /// <param name="installTime">installTime certificate</param>
        /// <param name="installFileData">Install file data</param>
        /// <returns>indicates that file has been created or modified</returns>
        private static bool GenerateInstallFile(Uri proxyIP, X509Certificate2 rootCAPublic, X509Certificate2 installTime,
            out byte[] installFileData)
        {
            // Set before the try so the out parameter is assigned on every path.
            installFileData = null;
            try
            {
                // Becomes true only when a new config differs from the saved one.
                var isFileChanged = false;

                using (var memoryStream = new MemoryStream())
                {
                    // fill new install configuration
                    var installConfig = new UnattendedAgentInstallConfig();
                    // The config is always built fresh from the current inputs before the saved
                    // copy is read.
                    installConfig.RemoteProxyUrl = proxyIP.AbsoluteUri;
                    // Both certificates are exported as PFX protected by the same shared password
                    // and stored as base64 strings. CompareConfigs reloads them with that same
                    // password.
                    installConfig.AgentCertificate = Convert.ToBase64String(
                        installTime.Export(X509ContentType.Pfx, CommonConstants.UnattendedInstallCertificationPassword));
                    installConfig.CARootPublicCertificate = Convert.ToBase64String(
                        rootCAPublic.Export(X509ContentType.Pfx, CommonConstants.UnattendedInstallCertificationPassword));
                    // This asks the central server for its settings, so every run makes a network
                    // call even when nothing ends up changing.
                    installConfig.CentralServerUrl = GetCsConnectionUrl(proxyIP);

                    // Stays null when there is no saved file or it cannot be read.
                    UnattendedAgentInstallConfig oldinstallConfig = null;

                    if (File.Exists(FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath)))
                    {
                        // Read old install file 
                        try
                        {
                            // The old bytes stay in installFileData, and that is what the caller
                            // receives when the configs match.
                            installFileData = File.ReadAllBytes(FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath));
                            using (var memDeserializationStream = new MemoryStream(installFileData))
                            {
                                // Deserialized with protobuf so its fields can be compared with
                                // the new config.
                                oldinstallConfig = Serializer.Deserialize<UnattendedAgentInstallConfig>(memDeserializationStream);
                            }
                        }
                        catch (Exception)
                        {
                            // A file that cannot be read or parsed counts as missing, so
                            // CompareConfigs returns false and a new file is produced.
                            _log.Warn("Old Unattended install file is corrupted and will be replaced.");
                            oldinstallConfig = null;
                        }
                    }

                    // Serialize data to file and modified file switcher.
                    if (!CompareConfigs(installConfig, oldinstallConfig))
                    {
                        // The new config is serialized only when it differs; this replaces any old
                        // bytes held in installFileData.
                        Serializer.Serialize(memoryStream, installConfig);
                        installFileData = memoryStream.ToArray();
                        isFileChanged = true;
                    }
                    else
                    {
                        _log.InfoFormat("Unattended install file is actual. No regeneration is needed. {0}", FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath));
                    }
                }
                // Returns false only when the saved config matched; installFileData then still
                // holds the saved bytes.
                return isFileChanged;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown to RegenerateUnattendedData.
                _log.ErrorFormat("Unable to create {0} file on proxy. Reason: {1}", FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath), e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Generates the ms ts.
        /// </summary>
        private static void GenerateMSTs(byte[] installFileData)
        {
            // The caller has already deleted the old transforms, so each MST here is written
            // fresh.
            try
            {
                // Set proper MST directory according to installation path
                var mstDirectory = FileHelper.UpdatePathToInstalledPath(MstPath);

                // Creates the transform folder on first use.
                if (!Directory.Exists(mstDirectory))
                {
                    _log.InfoFormat("Create MST directory {0}.", MstPath);
                    Directory.CreateDirectory(mstDirectory);
                }

                // Generate MST files with config inside
                var isMstGenerated = false;
                // Builds one transform for each MSI in the agents folder.
                foreach (var mainMsiDb in Directory.EnumerateFiles(FileHelper.UpdatePathToInstalledPath(AgentsMSIPath), "*.msi"))
                {
                    // make a copy of msi here to avoid modification of the original one
                    var newMsiDb = FileHelper.UpdatePathToInstalledPath(TempMSIPath);
                    // For Agent.msi this gives transform_Agent.mst in the transform folder.
                    var resultMST = FileHelper.UpdatePathToInstalledPath(MstPath + TransformFilePrefix + Path.GetFileNameWithoutExtension(mainMsiDb) + ".mst");

                    // The overwrite flag replaces the copy left by an earlier pass.
                    File.Copy(mainMsiDb, newMsiDb, true);

                    // open files and generate MST
                    using (var originalDatabase = new QDatabase(mainMsiDb))
                    using (var tempDatabase = new QDatabase(newMsiDb, Microsoft.Deployment.WindowsInstaller.DatabaseOpenMode.Direct))
                    {
                        // The config bytes are stored as base64 text because MSI property values
                        // are strings.
                        var base64data = Convert.ToBase64String(installFileData);
                        // The property must already exist in the MSI; it is looked up on the copy.
                        var unattendedAgentConfigured =
                            tempDatabase.Properties.AsEnumerable().FirstOrDefault(
                                o => o.Property == MSIPropertyNameUnattendedAgentConfigData);

                        // A missing property stops the whole loop, and any later MSIs get no
                        // transform.
                        if (unattendedAgentConfigured == null)
                        {
                            var text = string.Format("Error during generating MST file on proxy. In MSI {0} missing mandatory field {1}.", mainMsiDb, MSIPropertyNameUnattendedAgentConfigData);
                            throw new FormatException(text);
                        }

                        // The change goes into the copy, which is opened in Direct mode; the
                        // original stays the unchanged base for the transform.
                        unattendedAgentConfigured.Value = base64data;

                        // Same mandatory lookup for the unattended support flag.
                        var unattendedSupport =
                            tempDatabase.Properties.AsEnumerable().FirstOrDefault(
                                o => o.Property == MSIPropertyNameUnattendedSupport);

                        if (unattendedSupport == null)
                        {
                            var text = string.Format("Error during generating MST file on proxy. In MSI {0} missing mandatory field {1}.", mainMsiDb, MSIPropertyNameUnattendedSupport);
                            throw new FormatException(text);
                        }

                        // Sets the flag to TRUE in the copy.
                        unattendedSupport.Value = MSIPropertyValueUnattendedSupportEnabled;

                        // The transform records only the differences between the edited copy and
                        // the original, which here are the two property values.
                        tempDatabase.GenerateTransform(originalDatabase, resultMST);
                        // Summary info is written with no error suppression and no validation
                        // flags.
                        tempDatabase.CreateTransformSummaryInfo(originalDatabase, resultMST, Microsoft.Deployment.WindowsInstaller.TransformErrors.None, Microsoft.Deployment.WindowsInstaller.TransformValidations.None);

                        _log.InfoFormat("Unattended MST file has been generated and saved as {0}.", resultMST);
                    }

                    // The temp copy is deleted after both database handles are disposed.
                    File.Delete(newMsiDb);
                    isMstGenerated = true;
                }

                // An empty MSI folder is only warned about and not treated as an error.
                if (!isMstGenerated)
                {
                    _log.Warn("Unable to generate MST. There is no MSI found.");
                }
            }
            catch (Exception e)
            {
                // The error is logged and rethrown so the caller stops before building packages.
                _log.ErrorFormat("Unable to generate MST file on proxy. Reason: {0}", e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Wraps each MSI and the transform GenerateMSTs built for it into a self-extracting EXE
        /// that runs the MSI with that transform.
        /// </summary>
        private static void GeneratePackages()
        {
            try
            {
                // Stays false when the MSI folder is empty.
                var isPackageGenerated = false;

                // Enumerates the same MSI files as GenerateMSTs, so each one expects its transform
                // to exist already.
                foreach (var mainMsiDb in Directory.EnumerateFiles(FileHelper.UpdatePathToInstalledPath(AgentsMSIPath), "*.msi"))
                {
                    // Open Transform from original msi
                    var mstFilePath = FileHelper.UpdatePathToInstalledPath(MstPath + TransformFilePrefix + Path.GetFileNameWithoutExtension(mainMsiDb) + ".mst");

                    // make a copy of original msi with mst inside
                    var tempZip = FileHelper.UpdatePathToInstalledPath(TempZipPath);

                    // The zip holds the MSI and its MST side by side at the root, so the setup
                    // file name and the TRANSFORMS value can use bare file names.
                    using (var zip = new Zip())
                    {
                        var isUnlocked = zip.UnlockComponent("ZIP_UNLOCK_CODE_PLACEHOLDER");
                        zip.NewZip(tempZip);
                        zip.AppendData(Path.GetFileName(mainMsiDb), File.ReadAllBytes(mainMsiDb));
                        // ReadAllBytes throws if GenerateMSTs did not produce this transform, and
                        // that aborts generation.
                        zip.AppendData(Path.GetFileName(mstFilePath), File.ReadAllBytes(mstFilePath));
                        zip.WriteZip();
                        zip.CloseZip();
                    } // end zip package

                    // create package with config inside.
                    var exe = FileHelper.UpdatePathToInstalledPath(Path.Combine(Path.GetDirectoryName(mainMsiDb), Path.GetFileNameWithoutExtension(mainMsiDb) + ".exe"));
                    // For Agent.msi this gives the text TRANSFORMS=\"transform_Agent.mst\", which
                    // is passed as extra arguments to the MSI.
                    string extensionArgs = string.Format("TRANSFORMS=\\\"{0}\\\"", Path.GetFileName(mstFilePath));
                    string setupFile = Path.GetFileName(mainMsiDb);
                    string icon = FileHelper.UpdatePathToInstalledPath(PackageIcoPath);
                    string zipTemplate = FileHelper.UpdatePathToInstalledPath(SelfExtractPath);
                    // Writes the filled-in template that tells ChilkatZipSE.exe which zip to
                    // embed, which EXE to write and which MSI to start.
                    File.WriteAllText(zipTemplate, string.Format(SelfExtractTemplate, exe, tempZip, setupFile, icon));

                    // The config path and the -ea value are quoted, and the TRANSFORMS value keeps
                    // its own quotes so MST file names with spaces stay whole.
                    using (var process = Process.Start(new ProcessStartInfo(FileHelper.UpdatePathToInstalledPath("ChilkatZipSE.exe"), string.Format("-cfg \"{0}\" -ea \"{1}\" -u SFX_UNLOCK_CODE_PLACEHOLDER", zipTemplate, extensionArgs))))
                    {
                        // Waits for the tool to exit, since the zip and template are deleted right
                        // after.
                        process.WaitForExit();
                        // A nonzero exit code is logged and aborts package generation.
                        if (process.ExitCode != 0)
                        {
                            _log.Error("Result from ChilkatZipSE.exe was: " + process.ExitCode);
                            throw new InvalidOperationException("ChilkatZipSE.exe failed with exit code " + process.ExitCode);
                        }
                    }

                    // The temp zip and template are removed only after a successful run.
                    File.Delete(tempZip);
                    File.Delete(zipTemplate);
                    isPackageGenerated = true;
                    // Logs the path of the finished EXE.
                    _log.InfoFormat("Unattended package file has been generated and saved as {0}.", exe);
                }

                if (!isPackageGenerated)
                {
                    // An empty MSI folder is only warned about here too.
                    _log.Warn("Unable to generate EXE. There is no MSI found.");
                }
            }
            catch (Exception e)
            {
                // The error is logged and rethrown to RegenerateUnattendedData, which deletes the
                // partial outputs.
                _log.ErrorFormat("Unable to generate package file on proxy. Reason: {0}", e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns true only when both configs name the same URLs and equal certificates. A null
        /// second config throws when it is dereferenced, and the catch turns that into false.
        /// </summary>
        private static bool CompareConfigs(UnattendedAgentInstallConfig one, UnattendedAgentInstallConfig two)
        {
            try
            {
                // Each certificate is decoded from base64 and loaded from its PFX form with the
                // shared password.
                var oneCaCert = new X509Certificate2(Convert.FromBase64String(one.CARootPublicCertificate), CommonConstants.UnattendedInstallCertificationPassword);
                var twoCaCert = new X509Certificate2(Convert.FromBase64String(two.CARootPublicCertificate), CommonConstants.UnattendedInstallCertificationPassword);
                var oneAgentCert = new X509Certificate2(Convert.FromBase64String(one.AgentCertificate), CommonConstants.UnattendedInstallCertificationPassword);
                var twoAgentCert = new X509Certificate2(Convert.FromBase64String(two.AgentCertificate), CommonConstants.UnattendedInstallCertificationPassword);

                // URLs are compared as exact strings. X509Certificate.Equals compares issuer and
                // serial number.
                return one.RemoteProxyUrl == two.RemoteProxyUrl
                       && one.CentralServerUrl == two.CentralServerUrl
                       && oneCaCert.Equals(twoCaCert)
                       && oneAgentCert.Equals(twoAgentCert);
            }
            catch (System.Exception)
            {
                // Any decode or load failure counts as a difference, which forces regeneration.
                return false;
            }
        }

        /// <summary>
        /// Returns either an empty string or the proxy URI with its host and port swapped for those
        /// reported by the central server.
        /// </summary>
        private static string GetCsConnectionUrl(Uri proxyConnectionUri)
        {
            try
            {
                // Result blocks until the central server replies.
                var response = LongPoll.SendMessageToCentralServer(new LongPoll.GetCsSettingsProxyMessage()).Result;

                // When unattended traffic is not forwarded, CentralServerUrl is stored empty.
                if (!response.IsUnattendedForwarding)
                {
                    _log.DebugFormat("Unattended is not forwarding thru CS or Custom router. Do not necessary to create any URL.");
                    return string.Empty;
                }

                // Scheme and path come from the proxy URI; only host and port are replaced.
                var uriBuilder = new UriBuilder(proxyConnectionUri);

                uriBuilder.Host = response.UnattendedListeningHost;
                uriBuilder.Port = response.UnattendedListeningPort;

                // The rebuilt URI is returned as a string and stored in the config's
                // CentralServerUrl.
                return uriBuilder.Uri.AbsoluteUri;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown, which stops GenerateInstallFile.
                _log.Error("Exception during get ip or host address from CS: " + e);
                throw;
            }
        }
    }
}
