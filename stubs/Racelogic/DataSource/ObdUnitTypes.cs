// Stand-in for the outside library's Racelogic.DataSource.ObdUnitTypes (not served by any registry).
// The units an OBD signal can be shown in; each carries its unit text (read by LocalisedString()).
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
    }
}
