// Stand-in for the outside library's Racelogic.DataSource.SplitType (not served by any registry).
// The kind of a lap-timing gate. The names match the gate elements of the circuit database, ignoring case.
namespace Racelogic.DataSource
{
    public enum SplitType
    {
        Start,
        Finish,
        SplitTime,
    }
}
