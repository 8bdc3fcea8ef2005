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
    /// connection, reads one JSON command and writes back the reply made from it.
    /// </summary>
    internal sealed class LoggerStandIn : IDisposable
    {
        private readonly TcpListener listener;

        public LoggerStandIn(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        /// <summary>Serves one client; returns the command text it received.</summary>
        public async Task<string> ServeOnceAsync(Func<string, string> reply)
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            using TcpClient client = await listener.AcceptTcpClientAsync(timeout.Token);
            NetworkStream stream = client.GetStream();

            // The command is one small JSON object: read until its closing brace.
            var request = new StringBuilder();
            var buffer = new byte[256];
            while (!request.ToString().TrimEnd().EndsWith('}'))
            {
                int n = await stream.ReadAsync(buffer, timeout.Token);
                if (n == 0) break;
                request.Append(Encoding.UTF8.GetString(buffer, 0, n));
            }

            byte[] answer = Encoding.UTF8.GetBytes(reply(request.ToString()));
            await stream.WriteAsync(answer, timeout.Token);

            // Keep the link until the client closes it, as the logger does.
            while (await stream.ReadAsync(buffer, timeout.Token) > 0) { }
            return request.ToString();
        }

        public void Dispose() => listener.Stop();
    }
}
