/*
 * A pairing service is hosted over HTTPS on a free local port, and the tests point the wizard's
 * server settings at it. PairingFixture creates two certificates in the machine's personal store,
 * binds one to the port, opens two service hosts that share a single ComponentPairingService
 * instance, and makes client calls accept any server certificate. Dispose undoes these steps. The
 * tests invoke the pairing helper's private answer handlers by reflection, run the pairing
 * commands through the database and test connections from the edit models. They then check the
 * server settings and what the service recorded.
 */
using System;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

using TelneLor.Server.Common;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.ConfigurationWizard.Common.Commands;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using Xunit;
using GatewayPairing = TelneLor.Server.ServiceContracts.RoleMobileGateway.PairingService;
using ProxyPairing = TelneLor.Server.ServiceContracts.RoleOTIProxy.PairingService;

namespace TelneLor.Server.ConfigurationWizard.Tests
{
    /// <summary>
    /// A remote component's pairing service: it takes the central server's certificate for the
    /// right password and answers with its own, or refuses with the service's fault.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ComponentPairingService : ProxyPairing.IPairingService, GatewayPairing.IPairingService
    {
        /// <summary>
        /// This is the only password the service accepts: any other string makes PairServer throw
        /// the fault and makes CheckConnectionWithPassword return false.
        /// </summary>
        public const string Password = "0123456789ABCDEF";

        public X509Certificate2 Certificate { get; set; }
        /// <summary>
        /// Set only by a successful PairServer, so a null value after a failed pairing shows no
        /// request was accepted.
        /// </summary>
        public string ClientThumbprint { get; private set; }
        public Version ClientVersion { get; private set; }

        /// <summary>
        /// The password is checked before anything is recorded, so a refused call leaves
        /// ClientThumbprint and ClientVersion as they were. The answer is rebuilt from RawData,
        /// which holds the certificate's encoded form without its private key.
        /// </summary>
        public X509Certificate2 PairServer(string pairingPassword, X509Certificate2 clientcertificate, Version componentVersion)
        {
            if (pairingPassword != Password)
            {
                // The detail carries the WrongPairingPassword code, which the failed-pairing test
                // accepts as the reason.
                throw new FaultException<PairingValidationError>(
                    new PairingValidationError(PairingValidationErrorCode.WrongPairingPassword, "Pairing password is invalid."),
                    new FaultReason("Pairing password is invalid."));
            }
            ClientThumbprint = clientcertificate.Thumbprint;
            ClientVersion = componentVersion;
            return new X509Certificate2(Certificate.RawData);
        }

        public bool CheckConnectionWithPassword(string pairingPassword) { return pairingPassword == Password; }
        public bool CheckConnectivity() { return true; }
        public string UnpairServer(string pairingPassword) { return null; }
        /// <summary>
        /// The proxy test expects exactly this number to end up in the server's CommunicationPort.
        /// </summary>
        public int GetTcpServerPortNumber() { return 7132; }
    }

    /// <summary>
    /// This server's certificate in the machine's personal store, and a component on another port
    /// of this machine hosting both pairing services over HTTPS with its own certificate.
    /// </summary>
    public sealed class PairingFixture : IDisposable
    {
        /// <summary>
        /// There are two hosts, one for each contract. Both wrap the same singleton instance, which
        /// WCF allows only with InstanceContextMode.Single.
        /// </summary>
        private readonly ServiceHost[] _hosts;
        /// <summary>
        /// The validation callback is process-wide, so the value in place before construction is
        /// kept and put back in Dispose.
        /// </summary>
        private readonly System.Net.Security.RemoteCertificateValidationCallback _previousCallback = ServicePointManager.ServerCertificateValidationCallback;

        public PairingFixture()
        {
            var log = WizardDatabase.Log;
            // This certificate is the central server's: its thumbprint goes into the settings of
            // every database the tests build.
            ServerCertificate = CertManagement.CreateCert("localhost", log);
            CertManagement.AddCert(ServerCertificate, StoreName.My, StoreLocation.LocalMachine, log);
            Service.Certificate = CertManagement.CreateCert("localhost", log);
            CertManagement.AddCert(Service.Certificate, StoreName.My, StoreLocation.LocalMachine, log);
            Port = CommandTests.FreePort();
            // The SSL binding lets the HTTPS listener on this port present the component's
            // certificate; the assertion stops the fixture early if the binding was not added.
            Assert.True(CertManagement.AddSslBindingByThumbprint(Service.Certificate.Thumbprint, Port, log));
            // Client calls made from this process accept the component's created certificate
            // whatever validation errors it raises.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;

            // The binding uses HTTPS transport security without any client credential at the
            // transport level.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            // Both hosts share one instance, so values recorded through either contract are read
            // from the same object.
            _hosts = new[] { new ServiceHost(Service), new ServiceHost(Service) };
            // Both endpoints listen on the same port and are told apart only by their path.
            _hosts[0].AddServiceEndpoint(typeof(ProxyPairing.IPairingService), binding, Address(CommonConstants.OtiProxyPairingServiceEndPointPath));
            _hosts[1].AddServiceEndpoint(typeof(GatewayPairing.IPairingService), binding, Address(CommonConstants.MobileGatewayPairingServiceEndPointPath));
            foreach (var host in _hosts)
            {
                host.Open();
            }
        }

        public ComponentPairingService Service { get; } = new ComponentPairingService();

        public X509Certificate2 ServerCertificate { get; private set; }

        public int Port { get; private set; }

        private string Address(string path)
        {
            return string.Format("https://localhost:{0}/{1}", Port, path);
        }

        /// <summary>
        /// Hosts are aborted rather than closed, so Dispose does not wait on open calls. The
        /// callback is restored and the SSL binding removed before the certificates are deleted.
        /// </summary>
        public void Dispose()
        {
            var log = WizardDatabase.Log;
            foreach (var host in _hosts)
            {
                host.Abort();
            }
            ServicePointManager.ServerCertificateValidationCallback = _previousCallback;
            CertManagement.RemoveSslBindingByThumbprint(Service.Certificate.Thumbprint, Port, log);
            foreach (var certificate in new[] { ServerCertificate, Service.Certificate })
            {
                CertManagement.DeleteCert(certificate, StoreName.My, StoreLocation.LocalMachine, log);
                // Each certificate is also deleted from the machine's root store, in addition to
                // the personal store.
                CertManagement.DeleteCert(certificate, StoreName.Root, StoreLocation.LocalMachine, log);
            }
        }
    }

    /// <summary>
    /// Pairing this central server with a remote internet proxy or mobile gateway, and testing a
    /// pairing endpoint, over the components' pairing services.
    /// </summary>
    public class PairingTests : IClassFixture<PairingFixture>
    {
        private static readonly Interfaces.ISWLogger Log = WizardDatabase.Log;
        private readonly PairingFixture _component;

        public PairingTests(PairingFixture component)
        {
            _component = component;
        }

        /// <summary>
        /// Loads the wizard database and points both the proxy and the gateway at the hosted
        /// service, remote and on its port, with the given password for both. The caller owns and
        /// disposes the result.
        /// </summary>
        private WizardDatabase ServerWithRemoteProxy(string password)
        {
            var db = new WizardDatabase();
            db.Load();
            var settings = db.State.ServerSettings;
            settings.CertificateThumbprint = _component.ServerCertificate.Thumbprint;
            settings.IsOtiProxyConfiguredRemotely = true;
            settings.OtiProxyCslaHost = "localhost";
            settings.OtiProxyCslaPort = _component.Port;
            settings.IsGatewayConfiguredRemotely = true;
            settings.MobileGateWayHost = "localhost";
            settings.MobileGatewayPort = _component.Port;
            db.State.OtiProxyPairingPassword = password;
            db.State.MobileGatewayPairingPassword = password;
            return db;
        }

        /// <summary>
        /// Runs the pairing helper's handling of a component's answer (its certificate), with a
        /// channel to the component's pairing service.
        /// </summary>
        private void HandleAnswer<TService>(string handler, string endPoint, string path, WizardDatabase db, X509Certificate2 answer) where TService : class
        {
            // Built the same way as the fixture's Address, so the channel reaches the endpoint
            // registered for this path.
            var uri = new Uri(string.Format("https://localhost:{0}/{1}", _component.Port, path));
            using (var proxy = new WcfServiceChannelWrapper<TService>(endPoint, uri, true))
            {
                // The handlers are private static methods taking the channel, the state, the
                // answer and the log. Invoke wraps anything they throw in a
                // TargetInvocationException.
                typeof(PairingClientHelper).GetMethod(handler, BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { proxy, db.State, answer, Log });
            }
        }

        [Fact]
        public void AProxysAnswerMakesItRemoteAndForwardsTheConsolesToItsTcpServerThroughThisServer()
        {
            using (var db = ServerWithRemoteProxy(ComponentPairingService.Password))
            {
                // The flag is cleared first, so the assertion shows the handler is what sets it.
                db.State.ServerSettings.IsOtiProxyConfiguredRemotely = false;

                HandleAnswer<ProxyPairing.IPairingService>("OtiProxyPairedSuccessAction", PairingClientHelper.OtiProxyPairingEndPoint,
                    CommonConstants.OtiProxyPairingServiceEndPointPath, db, _component.Service.Certificate);

                var settings = db.State.ServerSettings;
                Assert.True(settings.IsOtiProxyConfiguredRemotely);
                // The port expected is the one the hosted service's GetTcpServerPortNumber
                // returns, and the communication host becomes this server's own CslaHost.
                Assert.Equal(7132, settings.CommunicationPort);
                Assert.Equal(settings.CslaHost, settings.CommunicationHostAddress);
            }
        }

        [Fact]
        public void AGatewaysAnswerRecordsItsCertificateAndThisCentralServerForItAndNoAnswerChangesNothing()
        {
            using (var db = ServerWithRemoteProxy(ComponentPairingService.Password))
            {
                var settings = db.State.ServerSettings;
                settings.IsGatewayConfiguredRemotely = false;
                string path = CommonConstants.MobileGatewayPairingServiceEndPointPath;

                // A null answer leaves the gateway local; the same settings object is then checked
                // after a real answer.
                HandleAnswer<GatewayPairing.IPairingService>("MobileGatewayPairedSuccessAction", PairingClientHelper.MobileGatewayPairingEndPoint, path, db, null);
                Assert.False(settings.IsGatewayConfiguredRemotely);

                HandleAnswer<GatewayPairing.IPairingService>("MobileGatewayPairedSuccessAction", PairingClientHelper.MobileGatewayPairingEndPoint, path, db, _component.Service.Certificate);
                // The component's thumbprint is recorded, and the gateway is pointed back at this
                // server's CslaHost and CslaPort.
                Assert.Equal(_component.Service.Certificate.Thumbprint, settings.ClientCertificateThumbprint);
                Assert.Equal(settings.CslaHost, settings.GatewaySettings.CentralServerHost);
                Assert.Equal(settings.CslaPort, settings.GatewaySettings.CentralServerPort);
                Assert.True(settings.IsGatewayConfiguredRemotely);
            }
        }

        [Fact]
        public void AFailedPairingLeavesTheComponentLocalAndKeepsTheReason()
        {
            // Refused by the service (a wrong password), or, under Mono, not sent at all: Mono's WCF
            // cannot put the certificate of the request in a message.
            using (var db = ServerWithRemoteProxy("wrong"))
            {
                // The commands are captured inside the Run callbacks so their LastException can be
                // read after they fail.
                PairServerAndOtiProxyCommand proxyPairing = null;
                PairMobileGatewayAndCentralServerCommand gatewayPairing = null;

                // Run is expected to return false when the command's pairing fails.
                Assert.False(db.Run(s => proxyPairing = new PairServerAndOtiProxyCommand(s, Log)));
                Assert.False(db.Run(s => gatewayPairing = new PairMobileGatewayAndCentralServerCommand(s, Log)));

                Assert.False(db.State.ServerSettings.IsOtiProxyConfiguredRemotely);
                Assert.False(db.State.ServerSettings.IsGatewayConfiguredRemotely);
                Assert.NotNull(proxyPairing.LastException);
                Assert.NotNull(gatewayPairing.LastException);
                var fault = proxyPairing.LastException as FaultException<PairingValidationError>;
                // Either the exception is some other type, or it is the service's fault carrying
                // the wrong-password code.
                Assert.True(fault == null || fault.Detail.Code == PairingValidationErrorCode.WrongPairingPassword);
                // The service never accepted the request, so no client thumbprint was recorded.
                Assert.Null(_component.Service.ClientThumbprint);
            }
        }

        [Fact]
        public void TestingAPairingEndpointTellsARightPasswordFromAWrongOneAndFromNoService()
        {
            var proxy = new InternetProxyEdit { Host = "localhost", ServicesPort = _component.Port, Logger = Log };
            var gateway = new MobileGatewayEdit { Host = "localhost", ServicesPort = _component.Port, Logger = Log };
            // Points at a freshly found free port, where no pairing service is listening.
            var nowhere = new MobileGatewayEdit { Host = "localhost", ServicesPort = CommandTests.FreePort(), Logger = Log };

            Assert.Equal(ConnectionResult.Success, proxy.TestConnection(ComponentPairingService.Password));
            Assert.Equal(ConnectionResult.PairingPasswordInvalid, proxy.TestConnection("wrong"));
            // The gateway is tested without a password and is still expected to report Success.
            Assert.Equal(ConnectionResult.Success, gateway.TestConnection());
            // HasFlag is used because the result may combine Fail with other flags.
            Assert.True(nowhere.TestConnection().HasFlag(ConnectionResult.Fail));
        }
    }
}
