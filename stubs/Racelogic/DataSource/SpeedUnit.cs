// Stand-in for the outside library's Racelogic.DataSource.SpeedUnit (not served by any registry).
// Kmh, Kmph and Kilometer are other names for KilometresPerHour, the default unit in which files store speeds;
// Miles is another name for Mph, Imperial for FeetPerSecond; Metric is metres per second.
namespace Racelogic.DataSource
{
    public enum SpeedUnit
    {
        KilometresPerHour,
        Mph,
        Knots,
        FeetPerSecond,
        Metric,
        Kmh = KilometresPerHour,
        Kmph = KilometresPerHour,
        Kilometer = KilometresPerHour,
        Miles = Mph,
        Imperial = FeetPerSecond,
    }
}
