// Stand-in for the outside library's Racelogic.DataSource.TemperatureConstants and TemperatureUnit (not served
// by any registry): conversion from the default temperature unit, degrees Celsius.
using System;

namespace Racelogic.DataSource
{
    /// <summary>The temperature units (the spelling is the callers').</summary>
    public enum TemperatureUnit
    {
        Celcius,
    }

    public static class TemperatureConstants
    {
        /// <summary>Converts a temperature in degrees Celsius into the given unit.</summary>
        public static double ConvertFromDefaultTemperatureUnit(double value, TemperatureUnit unit)
        {
            switch (unit)
            {
                case TemperatureUnit.Celcius:
                    return value;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, "Unknown temperature unit");
            }
        }
    }
}
