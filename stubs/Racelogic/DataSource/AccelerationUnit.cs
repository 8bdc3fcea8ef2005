// Stand-in for the outside library's Racelogic.DataSource.AccelerationUnit (not served by any registry).
// MetricGForce is another name for G, Metric and MetresPerSecondSquared for MetersSecondSecond, Imperial for
// FeetSecondSecond.
namespace Racelogic.DataSource
{
    public enum AccelerationUnit
    {
        G,
        MetersSecondSecond,
        FeetSecondSecond,
        MetricGForce = G,
        Metric = MetersSecondSecond,
        MetresPerSecondSquared = MetersSecondSecond,
        Imperial = FeetSecondSecond,
    }
}
