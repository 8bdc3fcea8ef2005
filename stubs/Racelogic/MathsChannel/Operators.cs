// Stand-in for the outside library's Racelogic.MathsChannel.Operators (not served by any registry).
// The operators of a maths-channel expression (see ExpressionEvaluator), each with its text.
namespace Racelogic.MathsChannel
{
    public enum Operators
    {
        [OperatorDetail("+")]
        Add,

        [OperatorDetail("-")]
        Subtract,

        [OperatorDetail("*")]
        Multiply,

        [OperatorDetail("/")]
        Divide,

        [OperatorDetail("^")]
        Power,

        [OperatorDetail("(")]
        OpenBracket,

        [OperatorDetail(")")]
        CloseBracket,
    }
}
