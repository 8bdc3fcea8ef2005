/*
 * A numeric range with change tracking and validation for binding. The setters notify and set
 * HasChanged only when a value really differs. IsOkToSave and ErrorString report a range whose
 * maximum is not above its minimum. The static UpdateTestValue either steps a value by one
 * hundredth of the range, bouncing between the bounds, or picks a random value.
 */
using Racelogic.Utilities.Win;
using System;

namespace ZenveTec
{
    public class MinMax : BasePropertyChanged
    {
        #region Constructors

        internal MinMax(double minimum, double maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        #endregion

        #region Variables

        private bool hasChanged = false;
        private double maximum;
        private double minimum;

        #endregion

        #region Properties

        /// <summary>
        /// A string to describe the error.
        /// </summary>
        public string ErrorString
        {
            get
            {
                if (!IsOkToSave)
                {
                    return Properties.Resources.RangeError;
                }
                else
                {
                    return "";
                }
            }
        }

        public bool HasChanged
        {
            get { return hasChanged; }
            private set { hasChanged = value; }
        }

        public bool IsOkToSave
        {
            // Maximum must be strictly greater than minimum, so equal bounds count as an error.
            get { return Maximum > minimum; }
        }

        public virtual double Maximum
        {
            get { return maximum; }
            set
            {
                // Notification and HasChanged happen only when the value really changes.
                if (value != maximum)
                {
                    maximum = value;
                    RaisePropertyChanged(nameof(Maximum));
                    HasChanged = true;
                }
            }
        }

        public virtual double Minimum
        {
            get { return minimum; }
            set
            {
                if (value != minimum)
                {
                    minimum = value;
                    RaisePropertyChanged(nameof(Minimum));
                    HasChanged = true;
                }
            }
        }

        #endregion

        #region Methods

        internal void ClearHasChanged()
        {
            HasChanged = false;
        }

        internal void ForceRaisePropertyChanged()
        {
            // Re-notifies bindings without changing the values or HasChanged.
            RaisePropertyChanged(nameof(Minimum));
            RaisePropertyChanged(nameof(Maximum));
        }

        /// <param name="increaseTestValue">This will be modified on exit and should be stored between calls.</param>
        internal static double UpdateTestValue(double minimum, double maximum, double testValue, ref bool increaseTestValue, bool randomValue = false)
        {
            double final;

            if (randomValue)
            {
                final = Racelogic.Core.Maths.FindExactValue(1, 0, new Random((int)DateTime.Now.Ticks).NextDouble(), maximum, minimum);
            }
            else
            {
                // The step is 1% of the range. Example: minimum 0, maximum 50, testValue 49.8 and
                // increasing gives 50.3, which is clamped to 50 and flips the direction to
                // decreasing. Both bounds are checked whatever the direction; with equal bounds
                // the value ends at the minimum with the direction set to increasing.
                double value = (maximum - minimum) / 100;
                value = increaseTestValue ? testValue + value : testValue - value;

                if (value >= maximum)
                {
                    value = maximum;
                    increaseTestValue = false;
                }
                if (value <= minimum)
                {
                    value = minimum;
                    increaseTestValue = true;
                }

                final = value;
            }

            // Rounded to two decimals with halves away from zero.
            return Math.Round(final, 2, MidpointRounding.AwayFromZero);
        }

        #endregion
    }
}
