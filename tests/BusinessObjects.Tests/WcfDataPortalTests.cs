using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml;

using Csla;
using Csla.Security;
using Csla.Server;
using Csla.Server.Hosts;
using Csla.Server.Hosts.WcfChannel;
using Xunit;

namespace TelneLor.Server.BusinessObjects.Tests
{
    /// <summary>
    /// The product's client proxy with the binding and address of the loopback portal in place of
    /// its https ones.
    /// </summary>
    public class LoopbackPortalClient : SecuredWcfPortalClient
    {
        internal static Uri Address;

        internal static BasicHttpBinding CreateBinding()
        {
            return new BasicHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
        }

        protected override ChannelFactory<IWcfPortal> GetChannelFactory()
        {
            return new ChannelFactory<IWcfPortal>(CreateBinding(), new EndpointAddress(Address));
        }
    }

    /// <summary>
    /// A secured command that any signed-in user may run: it tells who ran it on the server.
    /// </summary>
    [Serializable]
    public class WhoRanCommand : SecuredCommandBase<WhoRanCommand>
    {
        public string RunBy { get; private set; }

        protected override void DataPortal_Execute()
        {
            RunBy = LoginName;
        }
    }

    /// <summary>
    /// The data portal over WCF: SecuredWcfPortal hosted on a free loopback port, reached through
    /// LoopbackPortalClient.
    /// </summary>
    public class WcfDataPortalTests : IDisposable
    {
        private readonly ServiceHost host;

        public WcfDataPortalTests()
        {
            TestDatabase.EnsureCreated();

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            LoopbackPortalClient.Address = new Uri(string.Format("http://localhost:{0}/CslaPortal", port));
            host = new ServiceHost(typeof(SecuredWcfPortal), LoopbackPortalClient.Address);
            host.AddServiceEndpoint(typeof(IWcfPortal), LoopbackPortalClient.CreateBinding(), string.Empty);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            OnOwnThread(host.Open);

            ApplicationContext.DataPortalProxy = typeof(LoopbackPortalClient).AssemblyQualifiedName;
        }

        public void Dispose()
        {
            ApplicationContext.DataPortalProxy = "Local";
            ApplicationContext.User = new UnauthenticatedPrincipal();
            OnOwnThread(host.Close);
        }

        /// <summary>
        /// Mono's ServiceHost leaves an ambient transaction scope on the thread that opens it,
        /// which database connections opened later on that thread would join; a thread of its own
        /// keeps it away from the test thread.
        /// </summary>
        private static void OnOwnThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw error;
            }
        }

        [Fact]
        public void FetchesSettingsThroughThePortal()
        {
            TestIdentity.SignIn("operator", false);

            var setting = Setting.GetSetting("CW_ServerHost");
            var list = SettingList.GetSettingsList();

            Assert.Equal("localhost", setting.Value);
            Assert.Equal(36, list.Count);
            Assert.Contains(list, s => s.Name == "CentralServer_MrcListeningPort" && s.Value == "6132");

            // With the portal gone the fetch fails: the data came over the wire.
            OnOwnThread(host.Close);
            Assert.ThrowsAny<CommunicationException>(() => Setting.GetSetting("CW_ServerHost"));
        }

        [Fact]
        public void RefusesANonAdministratorsUpdate()
        {
            const string Name = "MobileGateway_MaxThreadPoolSize";
            TestIdentity.SignIn("admin", true);
            var setting = Setting.GetSetting(Name);
            setting.Value = "150";
            setting = setting.Save();
            Assert.Equal("150", TestDatabase.ReadValue(Name));

            TestIdentity.SignIn("operator", false);
            setting.Value = "200";
            Assert.Throws<UnauthorizedAccessException>(() => setting.Save());

            // Sent past the client's check, the update is refused by the portal itself.
            var request = new UpdateRequest(setting, new DataPortalContext(ApplicationContext.User, true));
            var factory = new ChannelFactory<IWcfPortal>(LoopbackPortalClient.CreateBinding(), new EndpointAddress(LoopbackPortalClient.Address));
            var fault = Assert.Throws<FaultException<ExceptionDetail>>(() => factory.CreateChannel().Update(request));
            factory.Abort();
            Assert.Equal(typeof(UnauthorizedAccessException).FullName, fault.Detail.Type);
            Assert.Equal("150", TestDatabase.ReadValue(Name));
        }

        [Fact]
        public void RunsANonAdministratorsCommand()
        {
            TestIdentity.SignIn("operator", false);

            var command = Csla.DataPortal.Execute(new WhoRanCommand());

            Assert.Equal("operator", command.RunBy);
        }
    }
}
