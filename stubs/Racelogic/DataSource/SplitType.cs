// Stand-in for the outside library's Racelogic.DataSource.SplitType (not served by any registry).
// The kind of a lap-timing gate. The names match the gate elements of the circuit database, ignoring case.
namespace Racelogic.DataSource
{
    public enum SplitType
    {
        Start = 0,
        Finish = 1,

        /// <summary>A gate that the track view shows like a start.</summary>
        InOut = 2,

        /// <summary>An intermediate split; its value is 3.</summary>
        SplitTime = 3,

        /// <summary>A gate that the track view shows like a finish.</summary>
        OutIn = 4,
    }
}
