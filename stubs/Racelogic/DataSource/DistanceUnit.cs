// Stand-in for the outside library's Racelogic.DataSource.DistanceUnit (not served by any registry).
// Metres is the default unit in which files store distances. Metric, Kilometre, Mile, NauticalMile and Imperial
// are other names for Metres, Km, Miles, NauticalMiles and Feet.
namespace Racelogic.DataSource
{
    public enum DistanceUnit
    {
        Metres,
        Km,
        Miles,
        NauticalMiles,
        Feet,
        Metric = Metres,
        Kilometre = Km,
        Mile = Miles,
        NauticalMile = NauticalMiles,
        Imperial = Feet,
    }
}
