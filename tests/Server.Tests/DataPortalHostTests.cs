/*
 * Starts the data portal host in-process before each test, points the client side at it over
 * HTTPS, and checks fetches and the licence check along that path. The constructor starts the
 * host, hooks certificate validation, sets the CSLA proxy type and URL from the fixture's port,
 * and signs in. Dispose undoes each of these and stops the host. The shared ServerFixture supplies
 * the database, port and certificate the host serves, so these tests belong to the "Server"
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

using Csla;
using Csla.Security;
using Csla.Server.Hosts;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.BusinessObjects.Tests;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Xunit;

namespace TelneLor.Server.Executive.Tests
{
    /// <summary>
    /// The data portal host as the server starts it (CslaDataPortalServer on the configured
    /// port over HTTPS), reached as the admin console reaches it: SecuredWcfPortalClient at
    /// https://host:port/CslaService, signed in as an administrator.
    /// </summary>
    [Collection("Server")]
    public class DataPortalHostTests : IDisposable
    {
        private readonly ServerFixture fixture;
        private bool certificateSeen;

        public DataPortalHostTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            // Start runs on a separate thread, so anything it leaves on its thread stays off the
            // test thread. Assert.True needs Start to report success.
            Assert.True(ServerFixture.OnOwnThread(() => CslaDataPortalServer.Start(new SWLogger())));

            // This is a process-wide static event, so Dispose must take off this same delegate.
            // Otherwise later HTTPS calls would still pass through this instance.
            ServicePointManager.ServerCertificateValidationCallback += AcceptTestCertificate;
            ApplicationContext.DataPortalProxy = typeof(SecuredWcfPortalClient).AssemblyQualifiedName;
            ApplicationContext.DataPortalUrlString = string.Format("https://localhost:{0}/{1}", fixture.Port, CommonConstants.CSLAEndPointPath);
            TestIdentity.SignIn("admin", true);
        }

        public void Dispose()
        {
            // Putting the proxy back to "Local" makes later tests in the collection run the data
            // portal in-process instead of against a stopped host.
            ApplicationContext.DataPortalProxy = "Local";
            ApplicationContext.DataPortalUrlString = null;
            ApplicationContext.User = new UnauthenticatedPrincipal();
            ServicePointManager.ServerCertificateValidationCallback -= AcceptTestCertificate;
            CslaDataPortalServer.Stop(new SWLogger());
        }

        private bool AcceptTestCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Only the fixture's own certificate passes, matched by hash against its thumbprint.
            // Each call overwrites the flag, so it reflects the latest handshake.
            certificateSeen = certificate != null && certificate.GetCertHashString() == fixture.Certificate.Thumbprint;
            return certificateSeen;
        }

        [Fact]
        public void AnswersAFetchOverHttps()
        {
            var port = Setting.GetSetting(CommonConstants.CW_ServerPort);
            var list = SettingList.GetSettingsList();

            Assert.True(certificateSeen);
            Assert.Equal(fixture.Port.ToString(), port.Value);
            // 36 is the number of Settings rows the fresh database is seeded with, the same count
            // StartTests checks directly.
            Assert.Equal(36, list.Count);
            Assert.Contains(list, s => s.Name == "CentralServer_MrcListeningPort" && s.Value == "6132");

            // With the host stopped the fetch fails: the data came over the wire.
            CslaDataPortalServer.Stop(new SWLogger());
            // ThrowsAny also accepts subclasses of CommunicationException, such as
            // EndpointNotFoundException.
            Assert.ThrowsAny<CommunicationException>(() => Setting.GetSetting(CommonConstants.CW_ServerPort));
        }

        [Fact]
        public void RefusesALicensedObjectWithoutALicence()
        {
            LicensingManager.Instance.LoadLicense(LicenseProductCodes.All);
            foreach (string productCode in new[] { LicenseProductCodes.RemoteSupport, LicenseProductCodes.MiniRemoteConsole, LicenseProductCodes.MobileGateway })
            {
                // The refusal below relies on none of these products being licensed.
                Assert.Null(LicensingManager.Instance.GetLicenseInformation(productCode));
            }

            // SyncGroupList carries [LicenseCheck] for DMRCC and DRSC; the host's
            // CslaAuthorizationProvider refuses it, while an unlicensed object still passes.
            var error = Assert.ThrowsAny<Exception>(() => SyncGroupList.GetSyncGroupsBySourceId(Guid.NewGuid()));
            // The data portal can wrap a server-side exception, so the whole InnerException chain
            // is collected before searching it.
            var chain = new List<Exception>();
            for (var e = error; e != null; e = e.InnerException)
            {
                chain.Add(e);
            }
            Assert.Contains(chain, e => e is LicenseNotFoundException);
            // A fetch of an object without a licence attribute still succeeds, so the refusal
            // above is tied to the licence and not to the connection.
            Assert.NotNull(Setting.GetSetting(CommonConstants.CW_ServerHost).Value);
        }
    }
}
