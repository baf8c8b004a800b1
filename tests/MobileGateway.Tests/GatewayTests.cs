/*
 * Drives the one GatewayFixture role shared by the collection: mobile connections through
 * GatewayClient's TLS line protocol, session expiry through the executive and SessionManager,
 * pairing over HTTPS WCF and then on a PairingService object, and the licence check through the
 * executive and the console's business objects. Tests share the fixture's database, ports and
 * certificate, so a test that changes state, such as pairing or an open session, undoes it before
 * ending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;

using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using TelneLor.Server.RoleMobileGateway.Common;
using TelneLor.Server.RoleMobileGateway.Executive;
using TelneLor.Server.RoleMobileGateway.Services.Implementation.PairingService;
using TelneLor.Server.ServiceContracts.RoleMobileGateway.PairingService;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using TelneLor.Server.Strings;
using TelneLor.Server.Tests;
using Xunit;

namespace TelneLor.Server.RoleMobileGateway.Tests
{
    /// <summary>
    /// The started Mobile Gateway role, reached as its clients reach it: mobile clients over TLS
    /// on the gateway port, the central server over the pairing service, the console over the
    /// data portal; and the executive the gateway library calls back into.
    /// </summary>
    [Collection("Mobile Gateway")]
    public class GatewayTests
    {
        /// <summary>
        /// xunit passes each test class instance the same fixture, started once for the collection.
        /// </summary>
        private readonly GatewayFixture fixture;

        public GatewayTests(GatewayFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ListenerServesTlsClientsThroughThePoolAndTheExecutive()
        {
            // Both connections are opened before either signs in, so the assertions see two live
            // sessions.
            using (var waiting = new GatewayClient(fixture.GatewayPort))
            using (var signingIn = new GatewayClient(fixture.GatewayPort))
            {
                // Two clients are served at once, each on its own pool thread.
                Assert.Equal("ERROR\tSign in first.", waiting.Send("KEEPALIVE"));

                // The executive checks the credentials against the seeded admin user...
                Assert.Equal("AUTHFAILED\t" + Resources.AuthenticationFailed_InvalidCredentials, signingIn.Send("AUTH\tadmin\twrong"));
                // ReadLine returning null means end of stream: the gateway closed the connection
                // after refusing the sign-in.
                Assert.Null(signingIn.ReadLine());

                // ...and, with them right, the licence, which the stand-in always refuses.
                using (var admin = new GatewayClient(fixture.GatewayPort))
                {
                    Assert.Equal("AUTHFAILED\t" + Resources.AuthenticationFailed_LicenseNotFound, admin.Send("AUTH\tadmin\tadmin"));
                    // Right credentials also end in a closed connection, here because of the
                    // licence.
                    Assert.Null(admin.ReadLine());
                }

                // The unauthenticated connection still answers after the others were dropped, so a
                // refusal ends only its own connection.
                Assert.Equal("ERROR\tSign in first.", waiting.Send("HOSTLIST"));
            }
        }

        [Fact]
        public void IdleSessionsAreRemovedAfterTheTimeout()
        {
            IExecutive executive = new Executive.Executive();
            var cancelled = new List<Guid>();
            // Each session's cancel callback records its ID, so the test can see which ones were
            // cancelled.
            var idle = new SessionInfo(Guid.NewGuid(), "idle", session => cancelled.Add(session.ID));
            var active = new SessionInfo(Guid.NewGuid(), "active", session => cancelled.Add(session.ID));
            // Both start 16 minutes stale, one minute past the 15 minute idle timeout.
            idle.LastCommunicationByClient = DateTime.UtcNow.AddMinutes(-16);
            active.LastCommunicationByClient = DateTime.UtcNow.AddMinutes(-16);
            executive.AddSession(idle);
            executive.AddSession(active);

            // The keep-alive refreshes only the active session's last contact, leaving the idle
            // one stale.
            executive.SessionKeepAlive(active.ID);
            // The assertions expect this pass, run through the SessionManager instance, to see the
            // sessions added through the executive.
            SessionManager.Instance.DoIdleSessionCleanup();

            // The idle session (past the 15 minute setting) is cancelled and gone; the kept one stays.
            Assert.Equal(new[] { idle.ID }, cancelled);
            Assert.Equal(new[] { active.ID }, executive.GetSessionInfoList().Select(s => s.ID));
            // Closing the remaining session leaves no session behind for later tests in the
            // collection.
            Assert.True(executive.CloseSession(active.ID));
            Assert.Empty(executive.GetSessionInfoList());
        }

        [Fact]
        public void PairingServiceAnswersAPairingRequestAndRefusesAMismatchedOne()
        {
            string serverThumbprint = fixture.ServerCertificate.Certificate.Thumbprint;
            // Derived from the thumbprint the fixture stored as General_CertificateThumbprint.
            string password = CertificateValidation.ComputeCertificatePassword(serverThumbprint);
            // The version of the assembly defining CertificateValidation counts as matching; 0.1
            // below is the mismatched one.
            Version version = typeof(CertificateValidation).Assembly.GetName().Version;
            // Transport mode makes this HTTPS; the message size limit is raised from the
            // 65536-byte default so larger replies are not rejected.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue };
            var address = new EndpointAddress(string.Format("https://localhost:{0}/{1}", fixture.ServerPort, CommonConstants.MobileGatewayPairingServiceEndPointPath));

            RemoteCertificateValidationCallback previousCallback = ServicePointManager.ServerCertificateValidationCallback;
            // The callback is process-wide, so it is saved, narrowed to the fixture's self-signed
            // certificate by comparing its SHA-1 hash with the thumbprint, and restored in
            // finally.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == serverThumbprint;
            try
            {
                using (var factory = new ChannelFactory<IPairingService>(binding, address))
                {
                    IPairingService pairing = factory.CreateChannel();
                    Assert.True(pairing.CheckConnectivity());
                    Assert.True(pairing.CheckConnectionWithPassword(password));
                    Assert.False(pairing.CheckConnectionWithPassword("wrong"));

                    // With a wrong version and no certificate the version error is reported, so
                    // the version is checked first.
                    var mismatched = Assert.Throws<FaultException<PairingValidationError>>(() => pairing.PairServer(password, null, new Version(0, 1)));
                    Assert.Equal(PairingValidationErrorCode.InvalidComponentVersion, mismatched.Detail.Code);
                    var noCertificate = Assert.Throws<FaultException<PairingValidationError>>(() => pairing.PairServer(password, null, version));
                    Assert.Equal(PairingValidationErrorCode.MissingClientCertificate, noCertificate.Detail.Code);
                }
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = previousCallback;
            }

            // Mono's WCF cannot put an X509Certificate2 in a message (its ISerializable is not
            // supported there), so pairing with a certificate is asked of the service object itself,
            // made as the host's instance factory makes it.
            var service = new PairingService(new SWLogger(), fixture.SettingsCache);
            using (var centralServer = TestCertificate.Create(false))
            using (var otherServer = TestCertificate.Create(false))
            {
                // A successful pairing puts this certificate in the Root store, checked below, so
                // it is removed there on dispose.
                centralServer.RemoveFromStoreOnDispose(StoreName.Root);

                var wrongPassword = Assert.Throws<FaultException<PairingValidationError>>(() => service.PairServer("wrong", centralServer.Certificate, version));
                Assert.Equal(PairingValidationErrorCode.WrongPairingPassword, wrongPassword.Detail.Code);

                // Pairing returns the gateway's own certificate and stores the central server's
                // thumbprint in Settings.
                Assert.Equal(serverThumbprint, service.PairServer(password, centralServer.Certificate, version).Thumbprint);
                Assert.Equal(centralServer.Certificate.Thumbprint, GatewayFixture.ReadSetting(CommonConstants.MobileGateway_CentralServerCertThumbprint));
                Assert.NotNull(CertificateValidation.GetCertificateByThumbprint(centralServer.Certificate.Thumbprint, StoreName.Root, StoreLocation.LocalMachine));

                // While the first pairing holds, pairing with a second certificate is refused.
                var otherSubject = Assert.Throws<FaultException<PairingValidationError>>(() => service.PairServer(password, otherServer.Certificate, version));
                Assert.Equal(PairingValidationErrorCode.PairingWithOtherSubjectAlreadyEstablished, otherSubject.Detail.Code);

                // The unpairing password comes from the paired central server's thumbprint, not
                // the gateway's; afterwards the stored thumbprint is an empty string again.
                service.UnpairServer(CertificateValidation.ComputeCertificatePassword(centralServer.Certificate.Thumbprint));
                Assert.Equal(string.Empty, GatewayFixture.ReadSetting(CommonConstants.MobileGateway_CentralServerCertThumbprint));
            }
        }

        [Fact]
        public void DmgLicenceIsRefused()
        {
            IExecutive executive = new Executive.Executive();
            Assert.Null(executive.GetLicenseInformation("DMG"));
            Assert.Equal(LicenseStatus.LicenseNotFound, executive.GetLicenseStatus());

            // The console's gateway objects end at the data portal's licence check.
            foreach (Action consoleCall in new Action[] { () => SessionList.GetSessions(), () => LicensedUserList.GetLicensedUsers(), () => Summary.GetSummary() })
            {
                // Each call starts without a FirstRun entry in the Csla local context, so one left
                // by the previous call does not carry over.
                ApplicationContext.LocalContext.Remove("FirstRun");
                var refused = Assert.ThrowsAny<Exception>(consoleCall);
                // The refusal may arrive wrapped, so the innermost exception is checked.
                Assert.IsType<LicenseNotFoundException>(refused.GetBaseException());
            }
        }

        /// <summary>
        /// A mobile client of the gateway's (stand-in) line protocol over TLS.
        /// </summary>
        private sealed class GatewayClient : IDisposable
        {
            private readonly TcpClient client;
            private readonly SslStream stream;
            private readonly StreamReader reader;

            public GatewayClient(int port)
            {
                client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                // After 15 seconds without a reply a read throws instead of hanging the test.
                client.ReceiveTimeout = 15000;
                // Any server certificate is accepted, since the fixture's is self-signed.
                stream = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) => true);
                // Only TLS 1.2 is offered, and revocation is not checked.
                stream.AuthenticateAsClient("localhost", null, SslProtocols.Tls12, false);
                // UTF-8 without a byte order mark, matching the bytes Send writes.
                reader = new StreamReader(stream, new UTF8Encoding(false));
            }

            public string Send(string line)
            {
                // Each request is one line ended by CRLF; the reply is read as one line.
                byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                return ReadLine();
            }

            public string ReadLine()
            {
                return reader.ReadLine();
            }

            public void Dispose()
            {
                // Disposing the reader also disposes the SslStream beneath it; closing the client
                // then releases the socket.
                reader.Dispose();
                client.Close();
            }
        }
    }
}
