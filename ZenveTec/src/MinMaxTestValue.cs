/*
 * Adds to MinMax a test value that starts at the minimum and is pulled back inside the range
 * whenever a bound moves past it. UpdateTestValue, called from AutoTestValue's timer, either walks
 * the value by one hundredth of the range and reverses at each bound, or picks a random value
 * between bounds scaled by a working percentage. The direction of the walk is kept between calls.
 */
using System;

namespace ZenveTec
{
    public class MinMaxTestValue : MinMax
    {
        #region Constructors

        internal MinMaxTestValue(double minimum, double maximum) : base(minimum, maximum)
        {
            testValue = minimum;
        }

        #endregion

        #region Variables

        private bool IncreaseTestValue = true;

        private double testValue;

        #endregion

        #region Properties

        public override double Maximum
        {
            get { return base.Maximum; }
            set
            {
                base.Maximum = value;
                // The clamp runs even when the base setter saw no change, and it goes through
                // TestValue so that bindings are notified.
                if (testValue > value)
                {
                    TestValue = value;
                }
            }
        }

        public override double Minimum
        {
            get { return base.Minimum; }
            set
            {
                base.Minimum = value;
                if (testValue < value)
                {
                    TestValue = value;
                }
            }
        }

        public double TestValue
        {
            get { return testValue; }
            set
            {
                testValue = value;
                RaisePropertyChanged(nameof(TestValue));
            }
        }

        #endregion

        #region Methods

        internal void UpdateTestValue(bool randomValue, double workingRangePercentage)
        {
            double final;
            if (randomValue)
            {
                // The random case scales both bounds by the percentage: with minimum -10, maximum
                // 40 and 50%, -5 and 20 are passed on. The stepping case ignores the percentage.
                final = Racelogic.Core.Maths.FindExactValue(1, 0, new Random((int)DateTime.Now.Ticks).NextDouble(), Maximum * workingRangePercentage / 100, Minimum * workingRangePercentage / 100);
            }
            else
            {
                // Only the bound in the current direction is checked. Example: range 0 to 10 gives
                // a step of 0.1, so 9.95 rising becomes 10.05, is clamped to 10 and turns
                // downward, and the next call gives 9.9.
                double value = (Maximum - Minimum) / 100;
                if (IncreaseTestValue)
                {
                    value += testValue;
                    if (value >= Maximum)
                    {
                        value = Maximum;
                        IncreaseTestValue = false;
                    }
                }
                else
                {
                    value = testValue - value;
                    if (value <= Minimum)
                    {
                        value = Minimum;
                        IncreaseTestValue = true;
                    }
                }

                final = value;
            }

            TestValue = Math.Round(final, 2, MidpointRounding.AwayFromZero);
        }

        #endregion
    }
}
