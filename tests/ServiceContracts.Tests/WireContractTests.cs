/*
 * Round-trips WCF fault detail types through DataContractSerializer in memory and compares what
 * comes back with what went in. Each test builds one fault, passes it through RoundTrip, and
 * checks its code, message, versions or ToString text.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using Xunit;

namespace ServiceContracts.Tests
{
    /// <summary>
    /// The fault details cross WCF by DataContractSerializer: what a client reads from a fault must be
    /// what the server put in it.
    /// </summary>
    public class WireContractTests
    {
        /// <summary>
        /// Any member that is not serialized comes back at its default value, which is how a
        /// missing field would show up here.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // The stream must be rewound; otherwise ReadObject would start reading at the end
                // of what was written.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void ServerErrorCarriesMessageAndCodeFromItsPrivateFields()
        {
            var back = RoundTrip(new ServerError<PairingValidationErrorCode>(PairingValidationErrorCode.WrongPairingPassword, "bad"));

            Assert.Equal("bad", back.Message);
            Assert.Equal(PairingValidationErrorCode.WrongPairingPassword, back.ErrorCode);
        }

        [Fact]
        public void PairingValidationErrorKeepsBothVersionsInPlace()
        {
            var client = new Version(1, 2);
            var service = new Version(3, 4);
            var back = RoundTrip(new PairingValidationError(PairingValidationErrorCode.InvalidComponentVersion, null, client, service, "Role"));

            Assert.Equal(client, back.ClientVersion);
            Assert.Equal(service, back.ServiceVersion);
            // The message went in as null and comes back as an empty string.
            Assert.Equal(string.Empty, back.Message);
            // The text follows the pattern "{code, message}", and the message part here is empty.
            Assert.Equal("PairingValidationError {InvalidComponentVersion, }", back.ToString());
        }

        [Fact]
        public void AuthenticationErrorArrivesWithItsCodeAndMessage()
        {
            var back = RoundTrip(new AuthenticationError(AuthenticationErrorCode.ExistSessionsOnAnotherComputer, "open elsewhere"));

            Assert.Equal(AuthenticationErrorCode.ExistSessionsOnAnotherComputer, back.Code);
            Assert.Equal("AuthenticationError {ExistSessionsOnAnotherComputer, open elsewhere}", back.ToString());
        }
    }
}
