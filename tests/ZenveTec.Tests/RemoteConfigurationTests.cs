/*
 * Runs RemoteConfiguration against a LoggerStandIn on a loopback port. The tests check the JSON a
 * command sends, that replies arriving in pieces or late are read correctly, and what happens when
 * nothing listens. Each test runs the blocking socket calls on a pool thread and bounds every wait
 * with Bound, so a hang fails the test instead of stalling the run. The server's Task returns the
 * command text it received, so the first test can compare it with the expected JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenveTec.Comms;

namespace ZenveTec.Tests
{
    public class RemoteConfigurationTests
    {
        /// <summary>
        /// This is longer than LoggerStandIn's own 10-second accept and read limit, so when the
        /// server gives up, its own timeout surfaces first.
        /// </summary>
        private static readonly TimeSpan Bound = TimeSpan.FromSeconds(20);
        private static readonly int Port;

        // RemoteConfiguration reads the logger's address and port once, so both tests point it
        // at the same free loopback port; the tests of one class run one after the other.
        static RemoteConfigurationTests()
        {
            // Port 0 makes the system choose a free port. The probe is stopped at once so each
            // test's LoggerStandIn can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("ZENVETEC_LOGGER_ADDRESS", "127.0.0.1");
            Environment.SetEnvironmentVariable("ZENVETEC_LOGGER_PORT", Port.ToString());
        }

        [Fact]
        public async Task SendsCommandToLoggerAndReadsItsJsonReply()
        {
            using var logger = new LoggerStandIn(Port);
            // The reply echoes back the command name parsed from the request, next to a fixed
            // Reply text.
            Task<string> served = logger.ServeOnceAsync(request =>
                "{\"command\":\"" + JObject.Parse(request)["command"] + "\",\"Reply\":\"HD2 serial 012345\"}");
            var errors = new ConcurrentQueue<string>();
            var remote = new RemoteConfiguration(errors.Enqueue);

            string response = null;
            // SendMessage returns its reply through an out parameter, so open, send and close run
            // in one synchronous lambda on a pool thread while the server Task serves them.
            bool sent = await Task.Run(() =>
            {
                remote.OpenSocket();
                bool ok = remote.IsSocketOpen && remote.SendMessage(ConfigurationCommand.UnitInfo, out response, 5000);
                remote.CloseSocket();
                return ok;
            }).WaitAsync(Bound);

            // UnitInfo is expected to go out as exactly this JSON text.
            Assert.Equal("{\"command\":\"unitInfo\"}", await served.WaitAsync(Bound));
            Assert.True(sent);
            JObject reply = JObject.Parse(response);
            Assert.Equal("unitInfo", (string)reply["command"]);
            Assert.Equal("HD2 serial 012345", (string)reply["Reply"]);
            // A clean exchange hands nothing to the error callback, and CloseSocket leaves the
            // socket reported closed.
            Assert.Empty(errors);
            Assert.False(remote.IsSocketOpen);
        }

        [Theory]
        [InlineData(20, 80)]
        [InlineData(0, 256)]
        public async Task AReplyIsReadWholeWhetherItComesInPiecesOrFillsTheReadBuffer(int pieceSize, int replyLength)
        {
            // The reply comes in 20-byte pieces, or in one piece as long as the read buffer.
            string answer = "{\"command\":\"unitInfo\",\"Reply\":\"\"}";
            // The template is 33 characters. Inserting at index 31, between the empty Reply
            // quotes, pads it to exactly replyLength: 47 x's give 80 bytes, sent as four 20-byte
            // pieces with 100 ms pauses, and 223 x's give 256 bytes in one write.
            answer = answer.Insert(answer.Length - 2, new string('x', replyLength - answer.Length));
            using var logger = new LoggerStandIn(Port);
            Task<string> served = logger.ServeOnceAsync(_ => answer, pieceSize);
            var remote = new RemoteConfiguration(_ => { });

            string response = null;
            bool sent = await Task.Run(() =>
            {
                remote.OpenSocket();
                bool ok = remote.SendMessage(ConfigurationCommand.UnitInfo, out response, 5000);
                remote.CloseSocket();
                return ok;
            }).WaitAsync(Bound);

            Assert.True(sent);
            Assert.Equal(answer, response);
            await served.WaitAsync(Bound);
        }

        [Fact]
        public async Task AReplyThatCameAfterItsCommandTimedOutIsNotTakenForTheNextOne()
        {
            // The first reply comes 1.5 s late, after its command gave up at 0.5 s.
            using var logger = new LoggerStandIn(Port);
            // With delays of 1500 and 200 ms, the unitInfo reply leaves 1.5 s after its command,
            // when the 500 ms wait has already ended. The two-second sleep lets that reply arrive
            // before trackVersion is sent, whose reply follows 0.2 s later.
            Task<string> served = logger.ServeOnceAsync(request => "{\"Reply\":\"" + JObject.Parse(request)["command"] + "\"}", 0, 1500, 200);
            var remote = new RemoteConfiguration(_ => { });

            string late = null, next = null;
            bool[] sent = await Task.Run(() =>
            {
                remote.OpenSocket();
                bool first = remote.SendMessage(ConfigurationCommand.UnitInfo, out late, 500);
                Thread.Sleep(2000);
                bool second = remote.SendMessage(ConfigurationCommand.TrackVersion, out next, 5000);
                remote.CloseSocket();
                return new[] { first, second };
            }).WaitAsync(Bound);

            // The timed-out command reports false with empty text. The second command gets its own
            // reply, not the unitInfo reply left waiting on the socket.
            Assert.Equal(new[] { false, true }, sent);
            Assert.Equal("", late);
            Assert.Equal("trackVersion", (string)JObject.Parse(next)["Reply"]);
            await served.WaitAsync(Bound);
        }

        [Fact]
        public async Task WhenNoLoggerListensTheSocketStaysClosedAndNoReplyComes()
        {
            var errors = new ConcurrentQueue<string>();
            var remote = new RemoteConfiguration(errors.Enqueue);

            // No LoggerStandIn is created here, so nothing listens on Port and the connection
            // fails. The error text handed to the callback names SocketException.
            await Task.Run(remote.OpenSocket).WaitAsync(Bound);

            Assert.False(remote.IsSocketOpen);
            Assert.False(remote.IsBusy);
            Assert.Contains(errors, e => e.Contains(nameof(SocketException)));

            // A command sent anyway gets no reply text (whether SendMessage reports the empty
            // read as success depends on how the platform fails a send on an unconnected socket).
            string response = null;
            await Task.Run(() => remote.SendMessage(ConfigurationCommand.UnitInfo, out response, 1000)).WaitAsync(Bound);
            Assert.Equal("", response);
        }
    }
}
