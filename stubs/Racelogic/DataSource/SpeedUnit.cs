// Stand-in for the outside library's Racelogic.DataSource.SpeedUnit (not served by any registry).
// Kmh is another name for KilometresPerHour, the default unit in which files store speeds.
namespace Racelogic.DataSource
{
    public enum SpeedUnit
    {
        KilometresPerHour,
        Mph,
        Knots,
        FeetPerSecond,
        Kmh = KilometresPerHour,
    }
}
