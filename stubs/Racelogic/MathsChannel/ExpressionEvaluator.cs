// Stand-in for the outside library's Racelogic.MathsChannel.ExpressionEvaluator (not served by any registry).
// Evaluates a maths-channel expression: numbers, named inputs, + - * / ^, brackets and the MathFunction
// functions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Racelogic.MathsChannel
{
    public class ExpressionEvaluator
    {
        private readonly string expression;
        private Dictionary<string, object> inputs;
        private int position;

        /// <summary>
        /// An evaluator of <paramref name="expression"/> (numbers with '.' as decimal point, ',' between function
        /// arguments). <paramref name="nested"/> marks a maths channel used inside another; it is evaluated the
        /// same way.
        /// </summary>
        public ExpressionEvaluator(string expression, bool nested)
        {
            this.expression = expression ?? string.Empty;
        }

        /// <summary>
        /// The value of the expression (a double), with each input name replaced by its value. A name that is
        /// not an input, a function with the wrong number of arguments or a syntax error throws an
        /// ArgumentException whose message tells what is wrong.
        /// </summary>
        public object Evaluate(Dictionary<string, object> parameters)
        {
            inputs = parameters ?? new Dictionary<string, object>();
            position = 0;
            double value = Sum();
            SkipSpaces();
            if (position < expression.Length)
            {
                throw new ArgumentException($"Unexpected '{expression[position]}' at position {position + 1}");
            }

            return value;
        }

        private double Sum()
        {
            double value = Product();
            while (Accept('+') || Accept('-'))
            {
                value = expression[position - 1] == '+' ? value + Product() : value - Product();
            }

            return value;
        }

        private double Product()
        {
            double value = Unary();
            while (Accept('*') || Accept('/'))
            {
                value = expression[position - 1] == '*' ? value * Unary() : value / Unary();
            }

            return value;
        }

        private double Unary()
        {
            if (Accept('-'))
            {
                return -Unary();
            }

            if (Accept('+'))
            {
                return Unary();
            }

            double value = Primary();
            // Power binds tighter than a sign and groups from the right: -2^2 = -4, 2^3^2 = 2^9.
            return Accept('^') ? Math.Pow(value, Unary()) : value;
        }

        private double Primary()
        {
            SkipSpaces();
            if (position >= expression.Length)
            {
                throw new ArgumentException("The expression ends too early");
            }

            if (Accept('('))
            {
                double value = Sum();
                Expect(')');
                return value;
            }

            char c = expression[position];
            if (char.IsDigit(c) || c == '.')
            {
                return Number();
            }

            // The longest input name written here wins, so names may hold spaces or other names.
            string input = inputs.Keys.Where(k => !string.IsNullOrEmpty(k) && string.CompareOrdinal(expression, position, k, 0, k.Length) == 0
                && (position + k.Length == expression.Length || !IsNameChar(expression[position + k.Length])))
                .OrderByDescending(k => k.Length).FirstOrDefault();
            if (input != null)
            {
                position += input.Length;
                return Convert.ToDouble(inputs[input], CultureInfo.InvariantCulture);
            }

            int start = position;
            while (position < expression.Length && IsNameChar(expression[position]))
            {
                position++;
            }

            if (position == start)
            {
                throw new ArgumentException($"Unexpected '{c}' at position {position + 1}");
            }

            string name = expression.Substring(start, position - start);
            SkipSpaces();
            if (position < expression.Length && expression[position] == '(')
            {
                return Function(name);
            }

            throw new ArgumentException($"Unknown name '{name}'");
        }

        private double Function(string name)
        {
            if (!Enum.TryParse(name, true, out MathFunction function) || !Enum.IsDefined(typeof(MathFunction), function))
            {
                throw new ArgumentException($"Unknown function '{name}'");
            }

            Expect('(');
            var arguments = new List<double> { Sum() };
            while (Accept(','))
            {
                arguments.Add(Sum());
            }

            Expect(')');

            int wanted = typeof(MathFunction).GetField(function.ToString()).GetCustomAttributes(typeof(FunctionDetailsAttribute), false)
                .Cast<FunctionDetailsAttribute>().Single().NumberOfArguments;
            if (arguments.Count != wanted)
            {
                throw new ArgumentException($"{function} takes {wanted} argument(s), not {arguments.Count}");
            }

            double x = arguments[0];
            switch (function)
            {
                case MathFunction.Abs:
                    return Math.Abs(x);
                case MathFunction.Ceiling:
                    return Math.Ceiling(x);
                case MathFunction.Heaviside:
                    return x < 0.0 ? 0.0 : 1.0;
                case MathFunction.Integer:
                    return Math.Truncate(x);
                case MathFunction.Log10:
                    return Math.Log10(x);
                case MathFunction.Max:
                    return Math.Max(x, arguments[1]);
                case MathFunction.Min:
                    return Math.Min(x, arguments[1]);
                case MathFunction.Pow:
                    return Math.Pow(x, arguments[1]);
                case MathFunction.Round:
                    // Round(x, n): x to n decimal places (0 to 15), halves away from zero.
                    if (arguments[1] < 0 || arguments[1] > 15 || arguments[1] != Math.Floor(arguments[1]))
                    {
                        throw new ArgumentException("Round needs a whole number of decimal places from 0 to 15");
                    }

                    return Math.Round(x, (int)arguments[1], MidpointRounding.AwayFromZero);
                default:
                    throw new ArgumentException($"Unknown function '{name}'");
            }
        }

        private double Number()
        {
            int start = position;
            while (position < expression.Length && (char.IsDigit(expression[position]) || expression[position] == '.'))
            {
                position++;
            }

            // An exponent such as 1.5e-3.
            if (position < expression.Length && (expression[position] == 'e' || expression[position] == 'E'))
            {
                int mark = position++;
                if (position < expression.Length && (expression[position] == '+' || expression[position] == '-'))
                {
                    position++;
                }

                if (position < expression.Length && char.IsDigit(expression[position]))
                {
                    while (position < expression.Length && char.IsDigit(expression[position]))
                    {
                        position++;
                    }
                }
                else
                {
                    position = mark;
                }
            }

            string text = expression.Substring(start, position - start);
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                throw new ArgumentException($"'{text}' is not a number");
            }

            return value;
        }

        private bool Accept(char c)
        {
            SkipSpaces();
            if (position < expression.Length && expression[position] == c)
            {
                position++;
                return true;
            }

            return false;
        }

        private void Expect(char c)
        {
            if (!Accept(c))
            {
                throw new ArgumentException(position < expression.Length ? $"'{c}' expected at position {position + 1}" : $"'{c}' expected at the end");
            }
        }

        private void SkipSpaces()
        {
            while (position < expression.Length && char.IsWhiteSpace(expression[position]))
            {
                position++;
            }
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }
}
