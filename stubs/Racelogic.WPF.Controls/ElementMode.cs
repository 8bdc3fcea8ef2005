// Stand-in for the outside library's Racelogic.WPF.Controls.ElementMode (not served by any registry).
// How an expression element's channel is sampled: its instant value or a value computed over time.
namespace Racelogic.WPF.Controls
{
    public enum ElementMode
    {
        Instant,
        AtStart,
        AtEnd,
        StdDeviation,
        Accumulative,
        Integrated,
        Delta,
        Previous,
        ChangeRate,
        Average,
        Maximum,
        Minimum,
    }
}
