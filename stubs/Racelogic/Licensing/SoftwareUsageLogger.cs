// Stand-in for the outside library's Racelogic.Licensing.SoftwareUsageLogger (not served by any registry).
// Records which program did what (one line per event) in a local file, and sends the records to a usage
// server when one is given.
using System;
using System.IO;
using System.Net.Http;

namespace Racelogic.Licensing
{
    public class SoftwareUsageLogger
    {
        private static readonly object Sync = new object();

        private readonly string usageFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SoftwareUsage", "usage.txt");

        private SoftwareUsageLogger()
        {
        }

        public static SoftwareUsageLogger Instance { get; } = new SoftwareUsageLogger();

        /// <summary>Records one event: the time (UTC), the product, the action and the product's version.</summary>
        public void Log(string product, string action, string version)
        {
            string line = string.Join("\t", DateTime.UtcNow.ToString("o"), product, action, version);
            lock (Sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(usageFile));
                    File.AppendAllText(usageFile, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Sends the recorded events to the usage server at <paramref name="serverAddress"/> (an HTTP POST of the
        /// lines) and forgets them once the server accepted them. With no server address nothing is sent and
        /// the records are kept.
        /// </summary>
        public void Push(string serverAddress)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                return;
            }

            string lines;
            lock (Sync)
            {
                if (!File.Exists(usageFile))
                {
                    return;
                }

                lines = File.ReadAllText(usageFile);
            }

            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using var client = new HttpClient();
                    HttpResponseMessage response = await client.PostAsync(serverAddress, new StringContent(lines));
                    if (response.IsSuccessStatusCode)
                    {
                        lock (Sync)
                        {
                            // Events logged while sending stay for the next push.
                            string now = File.ReadAllText(usageFile);
                            File.WriteAllText(usageFile, now.StartsWith(lines, StringComparison.Ordinal) ? now.Substring(lines.Length) : now);
                        }
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException)
                {
                }
            });
        }
    }
}
