// Stand-in for the outside library's Racelogic.Core.Maths (not served by any registry).
// Tolerant comparison of doubles, linear rescaling between ranges and angle conversion factors.
using System;

namespace Racelogic.Core
{
    public static class Maths
    {
        /// <summary>Multiply degrees by this to get radians.</summary>
        public const double DegreesToRadians = Math.PI / 180.0;

        /// <summary>Multiply radians by this to get degrees.</summary>
        public const double RadiansToDegrees = 180.0 / Math.PI;

        /// <summary>Default tolerance of <see cref="Compare(double, double)"/>.</summary>
        private const double DefaultTolerance = 1e-9;

        /// <summary>Compares a with b: Equal when they differ by no more than a small tolerance.</summary>
        public static ValueIs Compare(double a, double b)
        {
            return Compare(a, b, DefaultTolerance);
        }

        /// <summary>Compares a with b: Equal when |a - b| &lt;= tolerance, else Bigger or Less (a relative to b).</summary>
        public static ValueIs Compare(double a, double b, double tolerance)
        {
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                // NaN equals only NaN; otherwise it sorts below any number, as double.CompareTo does.
                return double.IsNaN(a) && double.IsNaN(b) ? ValueIs.Equal : double.IsNaN(a) ? ValueIs.Less : ValueIs.Bigger;
            }

            if (a == b || Math.Abs(a - b) <= Math.Abs(tolerance))
            {
                return ValueIs.Equal;
            }

            return a > b ? ValueIs.Bigger : ValueIs.Less;
        }

        /// <summary>
        /// Maps value from the range inMin..inMax onto outMin..outMax (linear; values outside the input range
        /// extrapolate, and either range may run backwards). An empty input range gives outMin.
        /// </summary>
        public static double FindExactValue(double inMin, double inMax, double value, double outMin, double outMax)
        {
            double inSpan = inMax - inMin;
            if (inSpan == 0.0)
            {
                return outMin;
            }

            return outMin + (value - inMin) * (outMax - outMin) / inSpan;
        }
    }
}
