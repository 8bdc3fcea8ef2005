// Stand-in for the outside library's Racelogic.DataSource.ObdUnitTypes (not served by any registry).
// The units an OBD (or vehicle CAN) signal can be shown in; each carries its unit text (read by
// LocalisedString()). Psi, Bar, KiloPascal, Celsius, KilometresPerHour and MilesPerHour are other names of
// the pressure, temperature and speed units above them; so are BarGauge, Kph, Mph, Millibar, Rpm and Percent.
using System.ComponentModel;

namespace Racelogic.DataSource
{
    public enum ObdUnitTypes
    {
        [Description("rpm")]
        Rotation,

        [Description("°C")]
        Temperature,

        [Description("%")]
        Percentage,

        /// <summary>The pressure unit in which OBD reports: kilopascals.</summary>
        [Description("kPa")]
        Pressure,

        [Description("bar")]
        PressureBar,

        [Description("psi")]
        PressurePsi,

        [Description("kPa")]
        PressureKiloPascal,

        /// <summary>Air flow, which OBD reports in grams per second.</summary>
        [Description("g/s")]
        VolumeFlowRate,

        /// <summary>The speed unit in which OBD reports: km/h.</summary>
        [Description("km/h")]
        Speed,

        [Description("mph")]
        SpeedMilesPerHour,

        [Description("psi")]
        Psi = PressurePsi,

        [Description("bar")]
        Bar = PressureBar,

        [Description("kPa")]
        KiloPascal = PressureKiloPascal,

        [Description("°C")]
        Celsius = Temperature,

        [Description("km/h")]
        KilometresPerHour = Speed,

        [Description("mph")]
        MilesPerHour = SpeedMilesPerHour,

        [Description("mbar")]
        MilliBar = SpeedMilesPerHour + 1,

        [Description("°F")]
        Fahrenheit,

        [Description("°")]
        Degrees,

        [Description("rad")]
        Radians,

        [Description("km")]
        KilometreMetric,

        [Description("mi")]
        MileImperial,

        [Description("kW")]
        KiloWatt,

        [Description("N")]
        Newton,

        [Description("bar")]
        BarGauge = PressureBar,

        [Description("km/h")]
        Kph = Speed,

        [Description("mph")]
        Mph = SpeedMilesPerHour,

        [Description("mbar")]
        Millibar = MilliBar,

        [Description("rpm")]
        Rpm = Rotation,

        [Description("%")]
        Percent = Percentage,
    }
}
