// Stand-in for the outside library's Racelogic.Core.ValueIs (not served by any registry).
// The result of Maths.Compare: how the first value stands against the second.
namespace Racelogic.Core
{
    public enum ValueIs
    {
        Less,
        Equal,
        Bigger,
    }
}
