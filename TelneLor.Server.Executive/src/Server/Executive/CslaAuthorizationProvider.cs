/*
 * Authorizes CSLA data portal requests by checking the product licenses declared on the requested
 * business object type. Under a static lock, the check runs only when
 * ApplicationContext.LocalContext lacks the "FirstRun" marker, which it sets first, so later
 * requests that share that local context pass unchecked. Each LicenseCheckAttribute on the type
 * can exempt the current operation. Otherwise the attribute's product license is looked up, and
 * the request is rejected with LicenseNotFoundException only when every looked-up license is null.
 */
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Server;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Executive
{
    public class CslaAuthorizationProvider: IAuthorizeDataPortal
    {
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Static, so every provider instance serializes the marker test and set on the same
        /// object.
        /// </summary>
        static object syncLock = new object();

        public void Authorize(AuthorizeRequest clientRequest)
        {

            lock (syncLock)
            {
                if (ApplicationContext.LocalContext["FirstRun"] == null)
                {
                    // The marker is set before any check, so it stays set even when this request
                    // later throws LicenseNotFoundException.
                    ApplicationContext.LocalContext["FirstRun"] = false; // set first run flag to be false.

                    List<LicenseInformation> licenseInfo = new List<LicenseInformation>();

                    object[] licenseCheckAttributes = clientRequest.ObjectType.GetCustomAttributes(typeof(LicenseCheckAttribute), false);
                    foreach (LicenseCheckAttribute licenseCheckAttribute in licenseCheckAttributes)
                    {
                        switch (clientRequest.Operation)
                        {
                            case DataPortalOperations.Create:

                                // This return leaves Authorize entirely, so one attribute that
                                // skips the current operation allows the request, even if other
                                // attributes have not been examined yet.
                                if (licenseCheckAttribute.SkipCreate)
                                    return;

                                break;

                            case DataPortalOperations.Delete:

                                if (licenseCheckAttribute.SkipDelete)
                                    return;

                                break;

                            case DataPortalOperations.Execute:

                                if (licenseCheckAttribute.SkipExecute)
                                    return;

                                break;

                            case DataPortalOperations.Fetch:

                                if (licenseCheckAttribute.SkipFetch)
                                    return;

                                break;

                            case DataPortalOperations.Update:

                                if (licenseCheckAttribute.SkipUpdate)
                                    return;

                                break;
                        }
                        // A null result is still added, so the list holds one entry per attribute
                        // that did not skip the operation.
                        licenseInfo.Add(LicensingManager.Instance.GetLicenseInformation(licenseCheckAttribute.ProductCode));
                    }


                    // A type with no attributes requires no license. For example, with two
                    // attributes where one license is null and one is found, All is false and the
                    // request is allowed.
                    if (licenseInfo.Count != 0)
                    {
                        if (licenseInfo.All(l => l == null))
                        {
                            // The message lists the product codes of all attributes on the type,
                            // not only those that were looked up.
                            _log.ErrorFormat("Valid {0} license not found.", string.Join(", ",
                                licenseCheckAttributes.Select(a => (a as LicenseCheckAttribute).ProductCode)));
                            throw new LicenseNotFoundException();
                        }
                    }




                }
            }
        }
    }
}
