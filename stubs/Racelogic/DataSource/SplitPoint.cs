// Stand-in for the outside library's Racelogic.DataSource.SplitPoint (not served by any registry).
// A lap-timing gate: its kind, name, position and a point just before it (which gives the crossing direction).
using System;

namespace Racelogic.DataSource
{
    public class SplitPoint
    {
        /// <param name="type">Kind of gate.</param>
        /// <param name="name">Its name.</param>
        /// <param name="longitudeMinutes">Longitude of the gate.</param>
        /// <param name="latitudeMinutes">Latitude of the gate.</param>
        /// <param name="longitudeMinutesMinus10">Longitude of the point before the gate.</param>
        /// <param name="latitudeMinutesMinus10">Latitude of the point before the gate.</param>
        /// <param name="description">Optional free text; null for none.</param>
        public SplitPoint(SplitType type, string name, LongitudeMinutes longitudeMinutes, LatitudeMinutes latitudeMinutes,
            LongitudeMinutes longitudeMinutesMinus10, LatitudeMinutes latitudeMinutesMinus10, string description = null)
        {
            Type = type;
            Name = name;
            LongitudeMinutes = longitudeMinutes;
            LatitudeMinutes = latitudeMinutes;
            LongitudeMinutesMinus10 = longitudeMinutesMinus10;
            LatitudeMinutesMinus10 = latitudeMinutesMinus10;
            Description = description;
        }

        public SplitType Type { get; set; }

        public string Name { get; set; }

        public LatitudeMinutes LatitudeMinutes { get; set; }

        public LongitudeMinutes LongitudeMinutes { get; set; }

        public LatitudeMinutes LatitudeMinutesMinus10 { get; set; }

        public LongitudeMinutes LongitudeMinutesMinus10 { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The same kind of gate at the same place, both points compared to the given number of decimal places.
        /// </summary>
        public bool Equals(SplitPoint other, int decimalPlaces)
        {
            bool Same(double a, double b) => Math.Round(a, decimalPlaces) == Math.Round(b, decimalPlaces);
            return other != null && Type == other.Type &&
                Same((double)LatitudeMinutes, (double)other.LatitudeMinutes) && Same((double)LongitudeMinutes, (double)other.LongitudeMinutes) &&
                Same((double)LatitudeMinutesMinus10, (double)other.LatitudeMinutesMinus10) && Same((double)LongitudeMinutesMinus10, (double)other.LongitudeMinutesMinus10);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
