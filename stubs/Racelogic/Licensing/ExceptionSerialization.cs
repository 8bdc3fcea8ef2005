// Stand-in for the outside library's Racelogic.Licensing.ExceptionSerialization (not served by any registry).
// Turns an exception, with its inner exceptions, into log text; given to RLLogger.AddProvider.
using System;
using System.Text;

namespace Racelogic.Licensing
{
    public class ExceptionSerialization
    {
        /// <summary>The type, message and stack trace of the exception and of each inner exception, outermost first.</summary>
        internal string Serialize(Exception exception)
        {
            var text = new StringBuilder();
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                if (current != exception)
                {
                    text.AppendLine("--- inner exception ---");
                }

                text.AppendLine(current.GetType().FullName + ": " + current.Message);
                if (current.StackTrace != null)
                {
                    text.AppendLine(current.StackTrace);
                }
            }

            return text.ToString().TrimEnd();
        }
    }
}
