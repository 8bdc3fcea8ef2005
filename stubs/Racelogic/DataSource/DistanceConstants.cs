// Stand-in for the outside library's Racelogic.DataSource.DistanceConstants (not served by any registry).
// Conversions between the distance units and the default unit, metres (also as extension methods on double).
using System;

namespace Racelogic.DataSource
{
    public static class DistanceConstants
    {
        private const double MetresPerKilometre = 1000.0;
        private const double MetresPerMile = 1609.344;
        private const double MetresPerNauticalMile = 1852.0;
        private const double MetresPerFoot = 0.3048;

        /// <summary>Miles in one metre.</summary>
        public const double MetresToMiles = 1.0 / MetresPerMile;

        /// <summary>Converts a distance in the given unit into metres.</summary>
        public static double ConvertToDefaultDistanceUnit(double value, DistanceUnit unit)
        {
            return value * MetresPer(unit);
        }

        /// <summary>Converts a distance in metres into the given unit.</summary>
        public static double ConvertFromDefaultDistanceUnit(this double value, DistanceUnit unit)
        {
            return value / MetresPer(unit);
        }

        private static double MetresPer(DistanceUnit unit)
        {
            switch (unit)
            {
                case DistanceUnit.Metres:
                    return 1.0;
                case DistanceUnit.Km:
                    return MetresPerKilometre;
                case DistanceUnit.Miles:
                    return MetresPerMile;
                case DistanceUnit.NauticalMiles:
                    return MetresPerNauticalMile;
                case DistanceUnit.Feet:
                    return MetresPerFoot;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, "Unknown distance unit");
            }
        }
    }
}
