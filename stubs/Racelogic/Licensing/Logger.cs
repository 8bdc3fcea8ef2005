// Stand-in for the outside library's Racelogic.Licensing.Logger (not served by any registry).
// Writes a message to the shared log.
using Racelogic.Utilities;

namespace Racelogic.Licensing
{
    public static class Logger
    {
        /// <summary>Writes one time-stamped message to the shared log (see RLLogger).</summary>
        public static void LogMessage(string message)
        {
            RLLogger.GetLogger().LogShortMessage(message);
        }
    }
}
