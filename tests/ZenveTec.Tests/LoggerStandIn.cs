using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZenveTec.Tests
{
    /// <summary>
    /// A small stand-in of the logger's remote configuration server on 127.0.0.1: it takes one
    /// connection, reads its JSON commands and writes back the reply made from each.
    /// </summary>
    internal sealed class LoggerStandIn : IDisposable
    {
        private readonly TcpListener listener;

        public LoggerStandIn(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        /// <summary>
        /// Serves one client: answers its commands in turn, the n-th after delaysMs[n] milliseconds
        /// (none given: one command, answered at once), in pieces of pieceSize bytes with a pause
        /// between them (0: whole). Returns the command text it received.
        /// </summary>
        public async Task<string> ServeOnceAsync(Func<string, string> reply, int pieceSize = 0, params int[] delaysMs)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            using TcpClient client = await listener.AcceptTcpClientAsync(timeout.Token);
            NetworkStream stream = client.GetStream();
            var received = new StringBuilder();
            var buffer = new byte[256];

            foreach (int delay in delaysMs.Length == 0 ? new[] { 0 } : delaysMs)
            {
                // A command is one small JSON object: read until its closing brace.
                var request = new StringBuilder();
                while (!request.ToString().TrimEnd().EndsWith('}'))
                {
                    int n = await stream.ReadAsync(buffer, timeout.Token);
                    if (n == 0) break;
                    request.Append(Encoding.UTF8.GetString(buffer, 0, n));
                }

                received.Append(request);
                await Task.Delay(delay, timeout.Token);
                byte[] answer = Encoding.UTF8.GetBytes(reply(request.ToString()));
                int size = pieceSize == 0 ? answer.Length : pieceSize;
                for (int start = 0; start < answer.Length; start += size)
                {
                    if (start > 0) await Task.Delay(100, timeout.Token);
                    await stream.WriteAsync(answer.AsMemory(start, Math.Min(size, answer.Length - start)), timeout.Token);
                }
            }

            // Keep the link until the client closes it, as the logger does.
            while (await stream.ReadAsync(buffer, timeout.Token) > 0) { }
            return received.ToString();
        }

        public void Dispose() => listener.Stop();
    }
}
