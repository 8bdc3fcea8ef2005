// Stand-in for the outside library's Racelogic.DataSource.DistanceUnit (not served by any registry).
// Metres is the default unit in which files store distances.
namespace Racelogic.DataSource
{
    public enum DistanceUnit
    {
        Metres,
        Km,
        Miles,
        NauticalMiles,
        Feet,
    }
}
