// Stand-in for the outside library's Racelogic.MathsChannel.FunctionDetailsAttribute and
// OperatorDetailAttribute (not served by any registry): what the function list shows for each
// MathFunction and Operators value.
using System;

namespace Racelogic.MathsChannel
{
    /// <summary>How many arguments a maths function takes.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FunctionDetailsAttribute : Attribute
    {
        public FunctionDetailsAttribute(int numberOfArguments)
        {
            NumberOfArguments = numberOfArguments;
        }

        public int NumberOfArguments { get; }
    }

    /// <summary>The text of an operator as written in an expression.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class OperatorDetailAttribute : Attribute
    {
        public OperatorDetailAttribute(string operatorText)
        {
            OperatorText = operatorText;
        }

        public string OperatorText { get; }
    }
}
