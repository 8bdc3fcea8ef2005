using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Racelogic.DataSource;

namespace ZenveTec
{
    /// <summary>
    /// Extension class containing various extension methods.
    /// </summary>
    static class Extensions
    {
        /// <summary>
        /// Method to append one stream to another.
        /// </summary>
        /// <param name="destination">Destination stream to append to.</param>
        /// <param name="source">Source stream to be appended.</param>
        /// <returns>Destination stream including the appended source stream.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed. Suppression is OK here.")]
        internal static Stream Append(this Stream destination, Stream source)
        {
            // Writing starts at the end so the source is appended rather than overwriting. The
            // source is rewound so it is copied in full. Both streams must support seeking, and
            // destination is left at its new end.
            destination.Position = destination.Length;
            source.Position = 0;
            source.CopyTo(destination);

            return destination;
        }
    }
}
