// Stand-in for the outside library's Racelogic.LapTiming.BasePoint (not served by any registry).
// The shared reference point of a circuit map and the flat-earth conversion between metres and minutes of arc.
using System;
using Racelogic.DataSource;

namespace Racelogic.LapTiming
{
    public static class BasePoint
    {
        /// <summary>Metres in one minute of arc of latitude (one nautical mile).</summary>
        private const double MetresPerMinute = 1853.0;

        /// <summary>Latitude of the base point, in minutes.</summary>
        public static LatitudeMinutes Latitude { get; private set; }

        /// <summary>Longitude of the base point, in minutes.</summary>
        public static LongitudeMinutes Longitude { get; private set; }

        /// <summary>
        /// How much shorter a minute of longitude is than a minute of latitude at the base point's latitude
        /// (its cosine); 1 when no base point is set.
        /// </summary>
        public static double Ratio { get; private set; } = 1.0;

        /// <summary>Forgets the base point.</summary>
        public static void Clear()
        {
            Latitude = (LatitudeMinutes)0.0;
            Longitude = (LongitudeMinutes)0.0;
            Ratio = 1.0;
        }

        /// <summary>Sets the base point from a latitude and a longitude in minutes.</summary>
        public static void Calculate(double latitudeMinutes, double longitudeMinutes)
        {
            Latitude = (LatitudeMinutes)latitudeMinutes;
            Longitude = (LongitudeMinutes)longitudeMinutes;
            Ratio = Math.Cos(latitudeMinutes / 60.0 * Math.PI / 180.0);
        }

        /// <summary>
        /// The position that lies <paramref name="northMetres"/> north and <paramref name="eastMetres"/> east of
        /// the base point (negative values go south and west): X is its longitude, Y its latitude, in minutes.
        /// </summary>
        public static (LongitudeMinutes X, LatitudeMinutes Y) ConvertMetresToLatLong(double northMetres, double eastMetres)
        {
            double latitude = (double)Latitude + northMetres / MetresPerMinute;
            double ratio = Math.Abs(Ratio) < 1e-12 ? 1e-12 : Ratio;
            double longitude = (double)Longitude + eastMetres / (MetresPerMinute * ratio);
            return ((LongitudeMinutes)longitude, (LatitudeMinutes)latitude);
        }
    }
}
