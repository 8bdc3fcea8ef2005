/*
 * Defines TrackMapType, nested in the static load classes, with two values, TracksDatabase and
 * Fixed, whose underlying numbers are 0 and 1.
 */
using System.Xml.Serialization;
using Racelogic.Core;
using Racelogic.DataSource;


using Racelogic.Compression;
using Racelogic.DataSource.CanFd;
using Timer = System.Timers.Timer;

namespace ZenveTec.Settings
{
    public static partial class FileRoutines
    {
        public static partial class Load
        {
            public enum TrackMapType
            {
                TracksDatabase,
                Fixed
            }

        }
    }
}
