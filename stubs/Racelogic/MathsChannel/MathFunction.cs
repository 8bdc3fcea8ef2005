// Stand-in for the outside library's Racelogic.MathsChannel.MathFunction (not served by any registry).
// The functions of the maths-channel engine that the scene equations map to and from; each name is spelt
// as the engine expects it.
namespace Racelogic.MathsChannel
{
    public enum MathFunction
    {
        Abs,
        Ceiling,
        Heaviside,
        Integer,
        Log10,
        Max,
        Min,
        Pow,
        Round,
    }
}
