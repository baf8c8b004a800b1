using System;
using System.Collections.Generic;
using System.ServiceModel;

using TelneLor.Server.Common;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.Interfaces;
using TelneLor.Server.Strings;
using Xunit;

namespace TelneLor.Server.RoleCentralServer.Tests
{
    /// <summary>
    /// The role's three WCF hosts, reached over HTTPS on loopback as a console reaches them.
    /// </summary>
    [Collection("Central Server")]
    public class ServiceTests
    {
        private readonly CentralServerFixture fixture;

        public ServiceTests(CentralServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private T Client<T>(string path)
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue };
            return new ChannelFactory<T>(binding, new EndpointAddress(string.Format("https://localhost:{0}/{1}", fixture.Port, path))).CreateChannel();
        }

        /// <summary>
        /// The fault's reason (its detail is typed only where the contract declares it).
        /// </summary>
        private static string Refusal(Action call)
        {
            return Assert.ThrowsAny<FaultException>(call).Message;
        }

        private static AuthenticateInput Input(string userName, string password, ConsoleType console = ConsoleType.DRS)
        {
            return new AuthenticateInput { UserName = userName, Password = password, ConsoleType = console, ComputerId = new byte[] { 1, 2, 3 }, ComputerName = "console-pc" };
        }

        [Fact]
        public void CentralService_answers_its_version_and_refuses_sign_in_at_the_licence()
        {
            var service = Client<ICentralServer>(CommonConstants.CentralServerEndPointPath);
            CentralServerFixture.AddUser("technician", "secret", 0);

            Assert.Equal(ServerSettings.CentralServerWcfInterfaceVersion, service.GetInterfaceVersion());

            // The order of the checks: input, then credentials, then the licence; no session is
            // made when the licence check refuses.
            Assert.Equal(Resources.DWLIBCODE_AS0_7, Refusal(() => service.Authenticate(Input("technician", "secret", ConsoleType.MG))));
            Assert.Equal(Resources.DWLIBCODE_AS0_3, Refusal(() => service.Authenticate(Input("technician", "wrong"))));
            Assert.Equal(Resources.DWLIBCODE_AS0_17, Refusal(() => service.Authenticate(Input("technician", "secret"))));
            Assert.Equal(0, Convert.ToInt32(CentralServerFixture.Scalar("SELECT COUNT(*) FROM [CentralServer_LicensedSessions]")));

            // Ticket and password checks of the other operations.
            Assert.Equal(Resources.RoleCentralServer_ValidateTicket_AuthTicketIsImproperlyInitialized, Refusal(() => service.RefreshAuthenticationTicket(new byte[3])));
            // A well-formed ticket reaches the session look-up, a licensed object: refused.
            Assert.Equal(Resources.RoleCentralServer_Common_InternalServerErrorMessage, Refusal(() => service.CloseAuthenticationTicket(TicketHelper.SerializeTicket(Guid.NewGuid()))));
            // (ChangePassword declares no fault type: Mono's host sends its refusal as a general fault.)
            Assert.ThrowsAny<FaultException>(() => service.ChangePassword(TicketHelper.SerializeTicket(Guid.NewGuid()), "technician", " ", "new"));
        }

        [Fact]
        public void HostList_and_unattended_agents_services_check_the_ticket_of_every_operation()
        {
            var hostLists = Client<ICentralServerHostList>(CommonConstants.HostListEndPointPath);
            var agents = Client<ICentralServerOTIu>(CommonConstants.UnattendedAgentsEndPointPath);
            var badTicket = new byte[7];
            var id = Guid.NewGuid();
            var calls = new List<Action>
            {
                () => hostLists.GetRootHostList(HostListType.Global, badTicket),
                () => hostLists.GetSubfolder(id, badTicket),
                () => hostLists.AddSubfolderWithHosts(id, new byte[1], badTicket),
                () => hostLists.AddSubfolder(id, "folder", badTicket),
                () => hostLists.AddHost(id, new byte[1], badTicket),
                () => hostLists.UpdateHost(new byte[1], badTicket),
                () => hostLists.MoveHost(id, id, badTicket),
                () => hostLists.RenameSubfolder(id, "name", badTicket),
                () => hostLists.AddHosts(id, new byte[1], badTicket),
                () => hostLists.DeleteHostEntry(id, badTicket),
                () => hostLists.DeleteSubfolder(id, badTicket),
                () => hostLists.MoveSubfolder(id, id, id, badTicket),
                () => hostLists.CopySubfolder(id, id, badTicket),
                () => hostLists.ExportHostList(id, badTicket),
                () => hostLists.ImportHostList(id, new byte[1], FileFormatEnum.csv, badTicket),
                () => hostLists.ImportingProgress(id.ToByteArray(), badTicket),
                () => agents.GetRootOtiUHostList(OtiUEndpointAvailabilityEnum.Online, OtiUEndpointStatusEnum.Approved, badTicket),
                () => agents.GetEndUserOtiUDownloadLinkInfo(badTicket),
                () => agents.GetUnattendedConfig(badTicket),
                () => agents.AcquireUnattendedOtiSession(id, "user", badTicket),
            };
            foreach (var call in calls)
            {
                Assert.Equal(Resources.RoleCentralServer_ValidateTicket_AuthTicketIsImproperlyInitialized, Refusal(call));
            }

            // A well-formed ticket reaches the session look-up, which is a licensed object: the
            // licence check refuses it.
            Assert.Equal(Resources.RoleCentralServer_Common_InternalServerErrorMessage,
                Refusal(() => hostLists.GetRootHostList(HostListType.Global, TicketHelper.SerializeTicket(id))));
        }
    }
}
