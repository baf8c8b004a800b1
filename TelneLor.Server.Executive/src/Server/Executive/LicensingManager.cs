/*
 * Keeps per-product licence summaries built from the ValteMex licensing framework, behind an
 * eagerly created singleton. LoadLicense, under a static lock, asks the framework for each product
 * code, and GetLicenseForProduct folds all returned licences into one LicenseInformation, storing
 * null on any failure. Readers call GetLicenseInformation, which takes the same lock and returns a
 * clone. Initialize starts one LicenseMonitor thread whose reload action reloads every code in
 * LicenseProductCodes.All and then calls the caller's callback; the monitor fires on license file
 * changes and every 900000 ms.
 */
using System;
using System.Linq;
using System.Threading;
using ValteMex.Licensing.Framework;
using ValteMex.Licensing.Framework.Interfaces;
using TelneLor.Server.Common.Licensing;
using LicenseType = TelneLor.Server.Common.Licensing.LicenseType;
using TelneLor.Server.Common;
using System.Collections.Generic;
using TelneLor.Server.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace TelneLor.Server.Executive
{
    public sealed class LicensingManager
    {
        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Guards both reads and writes of the cache.
        /// </summary>
        private static object _syncRoot = new Object();

        /// <summary>
        /// A null value means a load was tried and failed; a missing key means the product was
        /// never loaded.
        /// </summary>
        private Dictionary<string, LicenseInformation> _licenseInfoCache = new Dictionary<string, LicenseInformation>();

        /// <summary>
        /// Created once by Initialize; its being non-null is what makes later Initialize calls
        /// reuse it.
        /// </summary>
        private LicenseMonitor _licenseMonitor;
        private Thread _licenseMonitorThread;

        private ILicenseManagerGen3 _valtemexLicenseManager;
        /// <summary>
        /// Reads go through this delegate, while LoadLicense and GetLicenseForProduct always write
        /// to _licenseInfoCache directly.
        /// </summary>
        private Func<IDictionary<string, LicenseInformation>> licenseCacheDelegate;



        /// <summary>
        /// Built when the type is first used, so the constructor runs once without locking.
        /// </summary>
        private static LicensingManager _instance = new LicensingManager();
        public static LicensingManager Instance
        {
            get { return _instance; }
        }

        private LicensingManager()
        {
            licenseCacheDelegate = () => _licenseInfoCache;
        }

        [ExcludeFromCodeCoverage]
        internal void SetTestLicenseCache(IDictionary<string, LicenseInformation> cache)
        {
            if (cache == null)
                throw new ArgumentNullException("Parameter 'cache' cannot be null");

            // From here on, GetLicenseInformation reads the supplied dictionary, while loads still
            // write to _licenseInfoCache, so loaded results are not visible to readers.
            licenseCacheDelegate = () => cache;
        }

        /// <summary>
        /// Returns this for chaining; an injected manager keeps LoadLicense from calling
        /// LicenseManager.GetInstance. This assignment takes no lock.
        /// </summary>
        public LicensingManager SetupLicenseManager(ILicenseManagerGen3 valtemexLicenseManager)
        {
            _valtemexLicenseManager = valtemexLicenseManager;
            return this;
        }

        public LicenseInformation GetLicenseInformation(string productCode)
        {
            lock (_syncRoot)
            {
                // A missing key and a stored null both end in the not-found log and a null result.
                if (licenseCacheDelegate().ContainsKey(productCode))
                {
                    var license = licenseCacheDelegate()[productCode];
                    // The clone keeps a caller from changing the cached entry that other readers
                    // share.
                    if (license != null)
                        return license.Clone();
                }

                _log.InfoFormat("License information is not found for productCode {0}.", productCode);
                return null;
            }
        }

        /// <summary>
        /// A second call keeps the first monitor, so its shutdownEvent and onLicenseReload are
        /// ignored. Errors are logged and rethrown.
        /// </summary>
        public void Initialize(WaitHandle shutdownEvent, Action onLicenseReload)
        {
            try
            {
                if (_licenseMonitor == null)
                {
                    // Runs on the monitor thread; LoadLicense holds _syncRoot only for the reload
                    // itself, and onLicenseReload runs after the lock is released.
                    _licenseMonitor = new LicenseMonitor(shutdownEvent, () =>
                                                {
                                                    LoadLicense(LicenseProductCodes.All);

                                                    // Notify the consumer of LicenseMonitor that license has been reloaded
                                                    if (onLicenseReload != null)
                                                        onLicenseReload();
                                                });

                    ThreadStart licenseMonitorThreadStart = new ThreadStart(_licenseMonitor.Monitor);
                    // IsBackground stays at its default of false, so this thread keeps the process
                    // alive until shutdownEvent is signalled or Monitor returns after catching an
                    // error.
                    _licenseMonitorThread = new Thread(licenseMonitorThreadStart);
                    _licenseMonitorThread.Name = "LicenseMonitor";

                    _log.Debug("Starting license monitoring.");
                    _licenseMonitorThread.Start();
                }
                else
                {
                    _log.Debug("Reusing existed license monitor.");
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("License Manager failed to start. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Neither Initialize nor the constructor loads anything, so until this runs every product
        /// reads as not found.
        /// </summary>
        public void LoadLicense(IList<string> targetLicenseProducts)
        {
            lock (_syncRoot)
            {
                try
                {
                    _log.Debug("Loading license.");

                    // Lazy-init to avoid exceptions in unit tests
                    if (_valtemexLicenseManager == null)
                        _valtemexLicenseManager = LicenseManager.GetInstance();

                    // Reaching the catch from here marks every requested product null, replacing
                    // any earlier good entry.
                    if (_valtemexLicenseManager == null)
                        throw new ApplicationException("The licensing system failed to get licensing framework.");

                    // GetLicenseForProduct catches its own errors, so one failing product leaves
                    // the others' results intact.
                    foreach (var productCode in targetLicenseProducts)
                        GetLicenseForProduct(productCode);
                }
                catch (Exception e)
                {
                    foreach (var licenseProduct in targetLicenseProducts)
                        _licenseInfoCache[licenseProduct] = null;

                    _log.ErrorFormat("Getting license failed. Error: {0}, StackTrace: {1}", e.Message, e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Merges all licences that carry ValteMex.LicenseAmount. It sums their MaxValue, keeps
        /// the latest Expiration and the largest ExpirationDaysLeft, and takes the key of the
        /// latest MaintenanceExpiration. For example, 50 plus 25 gives MaxEnabledUsers 75. On
        /// failure the entry becomes null.
        /// </summary>
        private void GetLicenseForProduct(string productCode)
        {
            try
            {
                // A null result and LicenseNotFoundException both end in a null entry; any other
                // exception is logged as an error and also stores null.
                IProductLicense[] allLicenses = _valtemexLicenseManager.GetLicenses(
                        productCode,
                        (System.Version) BuildInfo.Version, BuildInfo.ProductVersionSpecification, 
                        BuildInfo.LicenseProductVersionsMap[productCode],
                        BuildInfo.BuildTime, false, false);

                if (allLicenses == null)
                {
                    _log.WarnFormat("No valid license has been found for productCode: '{0}'", productCode);
                    _licenseInfoCache[productCode] = null;
                    return;
                }

                string activationKey = string.Empty;
                LicenseType licenseType = default(LicenseType);
                bool isAtLeastOneValidLicenseFound = false;
                UInt64 maxEnabledUsers = 0;
                int maintenanceExpDays = 0;
                DateTime licenseExpirationDate = DateTime.MinValue;
                DateTime maintenanceExpirationDate = DateTime.MinValue;
                LicenseFeature isOTIFeateure;

                bool isOTI = false;

                foreach (var license in allLicenses)
                {
                    // The key is cut to its first nine characters only for this debug line, so the
                    // full key is not logged.
                    var trimmedKey = "";
                    trimmedKey = TrimActivationKey(license, trimmedKey);
                    _log.DebugFormat("ProductLicense DisplayName [{0}], LicenseType [{1}], First characters of ActivationKey [{2}], Expiration [{3}], ExpirationDaysLeft [{4}], MaintenanceExpiration [{5}]",
                        license.DisplayName, license.LicenseType, trimmedKey, license.Expiration, license.ExpirationDaysLeft, license.MaintenanceExpiration);

                    LicenseFeature feature = null;

                    try
                    {
                        // Only FeatureNotAvailableException is handled here; any other exception
                        // from GetFeature goes to the outer catch and nulls the whole product.
                        feature = license.GetFeature("ValteMex.LicenseAmount");
                    }
                    catch (FeatureNotAvailableException ex)
                    {
                        _log.Warn("The licensing system failed to retrieve license feature information. Skipping license info.", ex);
                        feature = null;
                    }

                    if (feature != null)
                    {
                        isAtLeastOneValidLicenseFound = true;
                        try
                        {
                            isOTIFeateure = license.GetFeature("ValteMex.Is.OTI");
                            // OR-ed across licences, so one licence with ValteMex.Is.OTI MaxValue
                            // 1 makes the result true; a licence lacking that feature still counts
                            // toward the totals.
                            isOTI |= isOTIFeateure.MaxValue == 1;
                        }
                        catch (Exception)
                        {

                            isOTIFeateure = null;
                        }
                        var maxEnabledUsersFromLicense = feature.MaxValue;
                        _log.DebugFormat("License Feature MaxValue {0}", maxEnabledUsersFromLicense);

                        maxEnabledUsers = maxEnabledUsers + maxEnabledUsersFromLicense;
                        // Takes the type of the last counted licence in array order, which need
                        // not be the one whose activation key is kept.
                        licenseType = (LicenseType)license.LicenseType;

                        // For multiple licenses we will give the user the greatest (MAX) value
                        if (license.Expiration > licenseExpirationDate)
                            licenseExpirationDate = license.Expiration;

                        // Each maximum is chosen on its own, so expiration date, days left and
                        // activation key can come from three different licences.
                        if (license.ExpirationDaysLeft > maintenanceExpDays)
                            maintenanceExpDays = license.ExpirationDaysLeft;

                        // Strictly greater, so when two licences share the latest
                        // MaintenanceExpiration the earlier one in array order keeps its key.
                        if (license.MaintenanceExpiration > maintenanceExpirationDate)
                        {
                            activationKey = license.ActivationKey;
                            maintenanceExpirationDate = license.MaintenanceExpiration;
                        }
                    }
                    else
                    {
                        _log.Warn("The licensing system failed to retrieve license feature information. Skipping license info.");
                    }
                }

                // take into account that license check can return zero license count and this is does not mean any problem
                if (allLicenses.Length == 0)
                {
                    // The check comes after the loop, so an empty array goes straight here and the
                    // catch below stores null.
                    throw new ApplicationException("The licensing system failed to retrieve license information.");
                }
                // Every returned licence lacked ValteMex.LicenseAmount.
                if (!isAtLeastOneValidLicenseFound)
                {
                    throw new ApplicationException("The licensing system failed to retrieve license feature information.");
                }


                // maintenanceExpDays, holding the largest ExpirationDaysLeft, is passed in this
                // position.
                var licenseInformation = new LicenseInformation(activationKey, licenseType, maxEnabledUsers, licenseExpirationDate, maintenanceExpDays, maintenanceExpirationDate, isOTI);
                _licenseInfoCache[productCode] = licenseInformation;

                _log.InfoFormat("License loaded: Product code [{0}], Type [{1}], MaxEnabledUsers [{2}], Expiration [{3}], MaintenanceExpiration [{4}]",
                    productCode, licenseInformation.Type, licenseInformation.MaxEnabledUsers, licenseInformation.Expiration, licenseInformation.MaintenanceExpiration);
            }
            catch (LicenseNotFoundException)
            {
                // Logged as a warning rather than an error, but leaves the same null entry.
                _log.WarnFormat("No valid license has been found for productCode: '{0}'", productCode);
                _licenseInfoCache[productCode] = null;
            }
            catch (Exception e)
            {
                _licenseInfoCache[productCode] = null;

                _log.ErrorFormat("Getting license failed for productCode {0}.", productCode);
                _log.ErrorFormat("Getting license failed. Error: {0}, StackTrace: {1}", e.Message, e.StackTrace);
            }
        }

        private string TrimActivationKey(IProductLicense license, string trimmedKey)
        {
            // Keys of nine characters or fewer return the incoming trimmedKey unchanged, which the
            // caller passes as empty; a twelve-character key returns its first nine.
            if (!string.IsNullOrEmpty(license.ActivationKey) && license.ActivationKey.Length > 9)
            {
                trimmedKey = license.ActivationKey.Substring(0, 9);
            }

            return trimmedKey;
        }
    }
}
