// Stand-in for the outside library's Racelogic.Utilities.RLLogger (not served by any registry).
// One shared logger that appends time-stamped lines to a log file in the temp folder and to Trace.
using System;
using System.Diagnostics;
using System.IO;

namespace Racelogic.Utilities
{
    public class RLLogger
    {
        private static readonly object Sync = new object();
        private static RLLogger instance;
        private readonly string logFile;

        private RLLogger(string logFile)
        {
            this.logFile = logFile;
        }

        /// <summary>The shared logger (created on first use, writing to %TEMP%\RLLogger\&lt;process&gt;.log).</summary>
        public static RLLogger GetLogger()
        {
            lock (Sync)
            {
                if (instance == null)
                {
                    string folder = Path.Combine(Path.GetTempPath(), "RLLogger");
                    string name = Process.GetCurrentProcess().ProcessName;
                    instance = new RLLogger(Path.Combine(folder, name + ".log"));
                }

                return instance;
            }
        }

        /// <summary>Writes one time-stamped line. A log file that cannot be written is skipped; Trace still gets it.</summary>
        public void LogShortMessage(string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}";
            Trace.WriteLine(line);
            lock (Sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                    System.IO.File.AppendAllText(logFile, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
