// Stand-in for the outside library's Racelogic.DataSource.AccelerationUnit (not served by any registry).
namespace Racelogic.DataSource
{
    public enum AccelerationUnit
    {
        G,
        MetersSecondSecond,
        FeetSecondSecond,
    }
}
