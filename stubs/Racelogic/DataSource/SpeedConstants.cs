// Stand-in for the outside library's Racelogic.DataSource.SpeedConstants (not served by any registry).
// Conversions between the speed units and the default unit, km/h (also as extension methods on double).
using System;

namespace Racelogic.DataSource
{
    public static class SpeedConstants
    {
        /// <summary>Miles per hour in one kilometre per hour (1 mile = 1.609344 km).</summary>
        public const double DefaultKilometresPerHourToMilesPerHour = 1.0 / 1.609344;

        public const double KilometresPerHourToMilesPerHour = DefaultKilometresPerHourToMilesPerHour;

        /// <summary>Knots in one kilometre per hour (1 nautical mile = 1.852 km).</summary>
        private const double KilometresPerHourToKnots = 1.0 / 1.852;

        /// <summary>Feet per second in one kilometre per hour (1000 m / 3600 s, 1 ft = 0.3048 m).</summary>
        private const double KilometresPerHourToFeetPerSecond = 1000.0 / 3600.0 / 0.3048;

        /// <summary>Metres per second in one kilometre per hour.</summary>
        private const double KilometresPerHourToMetresPerSecond = 1000.0 / 3600.0;

        /// <summary>Converts a speed in the given unit into km/h.</summary>
        public static double ConvertToDefaultSpeedUnit(double value, SpeedUnit unit)
        {
            return value / Factor(unit);
        }

        /// <summary>Converts a speed in km/h into the given unit.</summary>
        public static double ConvertFromDefaultSpeedUnit(this double value, SpeedUnit unit)
        {
            return value * Factor(unit);
        }

        /// <summary>How many of the unit make one km/h.</summary>
        private static double Factor(SpeedUnit unit)
        {
            switch (unit)
            {
                case SpeedUnit.KilometresPerHour:
                    return 1.0;
                case SpeedUnit.Mph:
                    return DefaultKilometresPerHourToMilesPerHour;
                case SpeedUnit.Knots:
                    return KilometresPerHourToKnots;
                case SpeedUnit.FeetPerSecond:
                    return KilometresPerHourToFeetPerSecond;
                case SpeedUnit.Metric:
                    return KilometresPerHourToMetresPerSecond;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, "Unknown speed unit");
            }
        }
    }
}
