// Stand-in for the outside library's Racelogic.MathsChannel.MathFunction (not served by any registry).
// The functions of the maths-channel engine that the scene equations map to and from; each name is spelt
// as the engine expects it, with the number of arguments it takes.
namespace Racelogic.MathsChannel
{
    public enum MathFunction
    {
        [FunctionDetails(1)]
        Abs,
        [FunctionDetails(1)]
        Ceiling,
        [FunctionDetails(1)]
        Heaviside,
        [FunctionDetails(1)]
        Integer,
        [FunctionDetails(1)]
        Log10,
        [FunctionDetails(2)]
        Max,
        [FunctionDetails(2)]
        Min,
        [FunctionDetails(2)]
        Pow,
        [FunctionDetails(2)]
        Round,
    }
}
