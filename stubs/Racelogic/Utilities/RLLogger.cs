// Stand-in for the outside library's Racelogic.Utilities.RLLogger (not served by any registry).
// One shared logger that appends time-stamped lines to a log file in the temp folder and to Trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Racelogic.Licensing;

namespace Racelogic.Utilities
{
    public class RLLogger
    {
        private static readonly object Sync = new object();
        private static RLLogger instance;
        private readonly List<ExceptionSerialization> providers = new List<ExceptionSerialization>();
        private string logFile;
        private bool writeToFile = true;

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

        /// <summary>
        /// Names the log after the application (%TEMP%\RLLogger\&lt;applicationName&gt;.log); when
        /// <paramref name="logToFile"/> is false the lines go to Trace only.
        /// </summary>
        public void Initialize(string applicationName, bool logToFile)
        {
            lock (Sync)
            {
                if (!string.IsNullOrWhiteSpace(applicationName))
                {
                    logFile = Path.Combine(Path.GetDirectoryName(logFile), applicationName + ".log");
                }

                writeToFile = logToFile;
            }
        }

        /// <summary>Adds a provider that turns exceptions into log text (the last one added is used).</summary>
        public void AddProvider(ExceptionSerialization provider)
        {
            lock (Sync)
            {
                providers.Add(provider);
            }
        }

        /// <summary>Logs every exception that no code catches, before the process ends.</summary>
        public void LogUnhandledExceptions()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                if (e.ExceptionObject is Exception exception)
                {
                    LogException(exception);
                }
            };
        }

        /// <summary>Logs the exception as the provider writes it (its ToString() when there is none).</summary>
        public void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            ExceptionSerialization provider;
            lock (Sync)
            {
                provider = providers.Count == 0 ? null : providers[providers.Count - 1];
            }

            LogShortMessage(provider != null ? provider.Serialize(exception) : exception.ToString());
        }

        /// <summary>Writes one time-stamped line. A log file that cannot be written is skipped; Trace still gets it.</summary>
        public void LogShortMessage(string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}";
            Trace.WriteLine(line);
            lock (Sync)
            {
                if (!writeToFile)
                {
                    return;
                }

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
