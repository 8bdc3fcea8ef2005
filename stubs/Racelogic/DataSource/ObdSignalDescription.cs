// Stand-in for the outside library's Racelogic.DataSource.ObdSignalDescription (not served by any registry).
// Which quantity an OBD signal measures; the name is used in channel names, the description is its text.
using System.ComponentModel;

namespace Racelogic.DataSource
{
    public enum ObdSignalDescription
    {
        [Description("Engine RPM")]
        EngineRpm,

        [Description("Engine temperature")]
        EngineTemp,

        [Description("Acceleration")]
        Acceleration,

        [Description("Ambient air temperature")]
        AmbientAirTemp,

        [Description("Manifold pressure")]
        ManifoldPressure,

        [Description("Throttle position")]
        ThrottlePosition,

        [Description("Coolant temperature")]
        CoolantTemp,

        [Description("Fuel rail pressure")]
        FuelRailPressure,

        [Description("Maximum air flow rate")]
        MaximumAirFlowRate,

        [Description("Absolute load value")]
        AbsoluteLoadValue,

        [Description("Vehicle speed")]
        VehicleSpeed,
    }
}
