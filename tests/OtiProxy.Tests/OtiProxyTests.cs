/*
 * Exercises the OTI proxy end to end through the shared OtiProxyFixture. Each test makes a session
 * with OtiSession.Create. An agent joins it over SignalR server-sent events at BaseUrl/sess, and a
 * console connects over raw TCP to the fixture's port and names the session by writing its id and
 * a newline. The helpers Join, Next, Write and Request wrap the SignalR, socket and HttpWebRequest
 * plumbing, and Next drops the "timestamp|" pings. Database effects are checked by polling with
 * OtiProxyFixture.WaitFor and Query, and the WCF services are reached over HTTPS on the fixture's
 * server port.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;

using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;
using Newtonsoft.Json;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.Pingback;
using TelneLor.Server.ServiceContracts.RoleOTIProxy.PairingService;
using TelneLor.Server.ServiceContracts.RoleOTIProxy.PingbackService;
using Xunit;

namespace TelneLor.Server.RoleOTIProxy.Tests
{
    /// <summary>
    /// xUnit gives every test in this collection the same fixture instance and runs them one after
    /// another, so port, base URL and database are shared.
    /// </summary>
    [Collection("OTI Proxy")]
    public class OtiProxyTests
    {
        /// <summary>
        /// Bounds every wait here: the SignalR start, each message take, the socket read timeout
        /// (15000 ms) and the async read and send waits.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
        private readonly OtiProxyFixture fixture;

        public OtiProxyTests(OtiProxyFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AgentJoinsAnEngineSessionAndIsRelayedToTheConsoleWhileAnUnknownSessionGetsNoSession()
        {
            // A fresh session per test keeps one test's session state out of another's assertions.
            OtiSession session = CreateSession();
            var agentMessages = new BlockingCollection<string>();
            var strangerMessages = new BlockingCollection<string>();
            // The stranger joins with an id no session was created under. The console connects
            // only after both SignalR joins have started.
            using (Connection agent = Join(session.SessionId, agentMessages))
            using (Connection stranger = Join("0000000000", strangerMessages))
            using (var console = new TcpClient("127.0.0.1", fixture.TcpPort))
            {
                Assert.Equal("nosession", Next(strangerMessages));

                NetworkStream consoleStream = console.GetStream();
                // Without a read timeout a missing byte would block the test forever rather than
                // fail it.
                consoleStream.ReadTimeout = (int)Timeout.TotalMilliseconds;
                Write(consoleStream, Encoding.ASCII.GetBytes(session.SessionId + "\n"));
                // The agent's connection announces itself to the console once both ends are in.
                Assert.Equal(0x43, consoleStream.ReadByte());
                // Polls until the stored state reaches LiveSession. A missing row reads as null,
                // and Convert.ToInt32(null) gives 0, so polling simply continues.
                Assert.True(OtiProxyFixture.WaitFor(() => Convert.ToInt32(OtiProxyFixture.Query("SELECT [SessionState] FROM [OTIProxy_Session] WHERE [SessionId] = @Name", session.SessionId)) == (int)OtiSessionState.LiveSession));

                // Console to agent: the bytes arrive as SignalR sends a byte array (base64 JSON).
                Write(consoleStream, new byte[] { 1, 2, 3, 250 });
                Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3, 250 }), Next(agentMessages));

                // Agent to console: a binary send on the agent's connection.
                string sendUrl = string.Format("{0}/sess/send?transport=serverSentEvents&connectionToken={1}&sessionId={2}",
                    fixture.BaseUrl, Uri.EscapeDataString(agent.ConnectionToken), session.SessionId);
                // Request POSTs the bytes as application/octet-stream; Item1 is the HTTP status.
                Assert.Equal(HttpStatusCode.OK, Request(sendUrl, new byte[] { 9, 8, 7 }).Item1);
                var fromAgent = new byte[3];
                // The assertion requires all three bytes to arrive in a single read.
                Assert.Equal(3, consoleStream.Read(fromAgent, 0, 3));
                Assert.Equal(new byte[] { 9, 8, 7 }, fromAgent);
            }
        }

        [Fact]
        public void AgentTextMessageIsRelayedToTheConsole()
        {
            OtiSession session = CreateSession();
            using (Connection agent = Join(session.SessionId, new BlockingCollection<string>()))
            using (var console = new TcpClient("127.0.0.1", fixture.TcpPort))
            {
                NetworkStream consoleStream = console.GetStream();
                consoleStream.ReadTimeout = (int)Timeout.TotalMilliseconds;
                Write(consoleStream, Encoding.ASCII.GetBytes(session.SessionId + "\n"));
                Assert.Equal(0x43, consoleStream.ReadByte());

                // A text send (not a timestamp ping) on the agent's connection reaches the console as its bytes.
                Assert.True(agent.Send("hello").Wait(Timeout));
                var fromAgent = new byte[5];
                // The async read is bounded by Wait(Timeout) below rather than by the stream's
                // ReadTimeout.
                Task<int> read = consoleStream.ReadAsync(fromAgent, 0, 5);
                Assert.True(read.Wait(Timeout));
                Assert.Equal(5, read.Result);
                Assert.Equal(Encoding.UTF8.GetBytes("hello"), fromAgent);
            }
        }

        [Fact]
        public void PingbackAnswersItsJsonDirectlyAndThroughThePingbackService()
        {
            OtiSession session = CreateSession();
            // The URL ends with "sessionId=", so the session id is appended per request, and the
            // pingback token key is set to 1.
            string pingUrl = fixture.BaseUrl + "/sess?" + PingbackConstants.PingBackTokenQueryKey + "=1&sessionId=";

            // Only the body (Item2) is read; the status is not checked before deserializing.
            var known = JsonConvert.DeserializeObject<PingbackResponseMessage>(Request(pingUrl + session.SessionId, null).Item2);
            var unknown = JsonConvert.DeserializeObject<PingbackResponseMessage>(Request(pingUrl + "0000000000", null).Item2);
            Assert.Equal(PingbackStatusCode.Ok, known.StatusCode);
            Assert.Equal(PingbackStatusCode.SessionNotExists, unknown.StatusCode);

            // The pingback service asks the echo service (the stand-in at EchoServiceUrl) to reach the web
            // agent URL, as the wizard asks it; the SignalR connection answers the echo service's pingback,
            // and the answer's status is kept as the agent connectivity state.
            using (Process echo = StartEchoService())
            using (var factory = new ChannelFactory<IPingbackService>(SecuredBinding(), ServerAddress(CommonConstants.PingbackServiceEndPointPath)))
            {
                try
                {
                    // The service is given the agent URL BaseUrl/sess and returns the pingback
                    // response as JSON text.
                    string json = factory.CreateChannel().CheckOtiProxyConnectivity(fixture.BaseUrl + "/sess");
                    Assert.Equal(PingbackStatusCode.Ok, JsonConvert.DeserializeObject<PingbackResponseMessage>(json).StatusCode);
                }
                finally
                {
                    // Killing in finally keeps the external process from outliving a failed
                    // assertion.
                    echo.Kill();
                }
            }
            // The setting holds the status code's integer value as a string.
            Assert.Equal(((int)PingbackStatusCode.Ok).ToString(), OtiProxyFixture.Query("SELECT [Value] FROM [Settings] WHERE [Name] = @Name", CommonConstants.OTIProxy_AgentConnectionConnectivityState));
        }

        [Fact]
        public void PairingServiceAnswersWithTheConsolePort()
        {
            using (var factory = new ChannelFactory<IPairingService>(SecuredBinding(), ServerAddress(CommonConstants.OtiProxyPairingServiceEndPointPath)))
            {
                IPairingService pairing = factory.CreateChannel();
                Assert.True(pairing.CheckConnectivity());
                Assert.Equal(fixture.TcpPort, pairing.GetTcpServerPortNumber());
            }
        }

        [Fact]
        public void DownloadServerFillsThePageTemplateAndRefusesAMissingFileAndAPageOutsideItsFolder()
        {
            OtiSession session = CreateSession();

            Tuple<HttpStatusCode, string> page = Request(fixture.BaseUrl + "/dwnl/?session_id=" + session.SessionId, null);
            Assert.Equal(HttpStatusCode.OK, page.Item1);
            Assert.Contains("<p id=\"session_Id\">" + session.SessionId + "</p>", page.Item2);
            Assert.Contains(fixture.BaseUrl + "/sess?sessionId=" + session.SessionId, page.Item2);
            // Any "<!--##" left in the page would mean a template marker was not filled.
            Assert.DoesNotContain("<!--##", page.Item2);

            // The processor answers a request for a file that is not there with Bad Request.
            Assert.Equal(HttpStatusCode.BadRequest, Request(fixture.BaseUrl + "/dwnl/missing.png", null).Item1);

            // A page outside the served folder is refused.
            string outside = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".htm");
            // The absolute temp path is appended after /dwnl/, so the request names a file outside
            // the served folder.
            File.WriteAllText(outside, "outside");
            Assert.Equal(HttpStatusCode.Forbidden, Request(fixture.BaseUrl + "/dwnl/" + outside, null).Item1);
        }

        [Fact]
        public void RetentionDeletesSessionRowsTheEngineNoLongerHolds()
        {
            OtiSession active = CreateSession();
            // Swaps only the first character between 8 and 9, giving an id of the same length that
            // differs from the active one: "512…" becomes "912…", "934…" becomes "834…".
            string stale = (active.SessionId[0] == '9' ? "8" : "9") + active.SessionId.Substring(1);
            // The row exists only in the database and not in the session engine, which is what the
            // retention pass looks for.
            OtiProxyFixture.Execute("INSERT INTO [OTIProxy_Session] ([SessionId], [SessionState], [Traffic]) VALUES (@Name, @Value, 0)", stale, (int)OtiSessionState.SessionCreated);

            // Query returns null once the row has been deleted.
            Assert.True(OtiProxyFixture.WaitFor(() => OtiProxyFixture.Query("SELECT [SessionId] FROM [OTIProxy_Session] WHERE [SessionId] = @Name", stale) == null));
            Assert.Equal(active.SessionId, OtiProxyFixture.Query("SELECT [SessionId] FROM [OTIProxy_Session] WHERE [SessionId] = @Name", active.SessionId));
        }

        [Fact]
        public void TrafficLoggerWritesTheEngineSessionsTraffic()
        {
            OtiSession session = CreateSession();
            // Takes the live session object from the engine registered in ServiceProvider, so the
            // change below is made in memory and must reach the database through the traffic
            // logger.
            ISessionConnectionInfo engineSession = ServiceProvider.Instance.GetService<ISessionEngine>().GetSessionConnectionInfo(session.SessionId);
            engineSession.Session.Traffic += 4321;

            // An exact match with 4321 relies on the new session's traffic starting at 0.
            Assert.True(OtiProxyFixture.WaitFor(() => Convert.ToInt64(OtiProxyFixture.Query("SELECT [Traffic] FROM [OTIProxy_Session] WHERE [SessionId] = @Name", session.SessionId)) == 4321));
        }

        /// <summary>
        /// A session made the way the console makes one (stored and allowed in the session engine).
        /// </summary>
        private static OtiSession CreateSession()
        {
            OtiSession session;
            string downloadUrl;
            int connectivity;
            // The download URL and connectivity outputs are not used by the tests.
            OtiSession.Create("127.0.0.1", Guid.NewGuid(), true, out session, out downloadUrl, out connectivity);
            return session;
        }

        private Connection Join(string sessionId, BlockingCollection<string> messages)
        {
            // The second argument is the query string, so the proxy sees the session id on every
            // request of this connection.
            var connection = new Connection(fixture.BaseUrl + "/sess", "sessionId=" + sessionId);
            // Every received message is queued, and Next takes from this queue.
            connection.Received += messages.Add;
            // Start returns a task; the join fails the test if it has not completed within
            // Timeout.
            Assert.True(connection.Start(new ServerSentEventsTransport()).Wait(Timeout));
            return connection;
        }

        /// <summary>
        /// The next message other than the performance check's pings.
        /// </summary>
        private static string Next(BlockingCollection<string> messages)
        {
            string message;
            do
            {
                // TryTake returns false once Timeout passes with nothing queued, failing the
                // assertion.
                Assert.True(messages.TryTake(out message, Timeout));
            }
            while (message.StartsWith("timestamp|", StringComparison.Ordinal));
            return message;
        }

        /// <summary>
        /// The echo service stand-in beside this assembly, listening where EchoServiceUrl points.
        /// </summary>
        private static Process StartEchoService()
        {
            var echoUri = new Uri(string.Format(ConfigurationManager.AppSettings[CommonConstants.EchoServiceUrl], string.Empty));
            string file = Path.Combine(Path.GetDirectoryName(typeof(OtiProxyTests).Assembly.Location), "EchoService.exe");
            Process echo = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", file, echoUri.GetLeftPart(UriPartial.Authority) + "/"))
            {
                // Redirecting standard output requires UseShellExecute to be false.
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // It writes its first line once it listens.
            echo.StandardOutput.ReadLine();
            return echo;
        }

        private static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
            // Flushing pushes the bytes out before the test reads the reply.
            stream.Flush();
        }

        /// <summary>
        /// A GET, or a POST of binary content; the status and the body.
        /// </summary>
        private static Tuple<HttpStatusCode, string> Request(string url, byte[] binaryContent)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (binaryContent != null)
            {
                // A non-null body switches the request to a POST; a null body leaves it a GET.
                request.Method = "POST";
                request.ContentType = "application/octet-stream";
                using (Stream body = request.GetRequestStream())
                {
                    body.Write(binaryContent, 0, binaryContent.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // Non-success statuses arrive as a WebException carrying the response, so tests
                // can assert 400 and 403. Exceptions without a response still propagate.
                response = (HttpWebResponse)ex.Response;
            }

            // Disposes the response and reader after the whole body is read.
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return Tuple.Create(response.StatusCode, reader.ReadToEnd());
            }
        }

        private static BasicHttpBinding SecuredBinding()
        {
            // Transport security means HTTPS, and the largest receive size keeps long JSON answers
            // from being rejected.
            return new BasicHttpBinding(BasicHttpSecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue };
        }

        private EndpointAddress ServerAddress(string path)
        {
            // Every WCF endpoint here is on localhost at the fixture's server port, with the
            // contract's path appended.
            return new EndpointAddress(string.Format("https://localhost:{0}/{1}", fixture.ServerPort, path));
        }
    }
}
