/*
 * Maps each LapTimingParameterSourceType value to tooltip text for a one-way WPF binding. Convert
 * checks the bound value's type, unboxes it and switches over the enum. Most members return a
 * string from Properties.Resources, the two distance members read from Properties.NotTranslated,
 * and the direction, finish-line, delta and prediction variants return an empty string. An
 * unlisted enum member and a value of any other type both throw NotImplementedException, as does
 * ConvertBack. No state is kept between calls, and the culture argument is never read.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Racelogic.Core;
using ZenveTec.Model.Element;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Class converting an <see cref="LapTimingParameterSourceType"/> into a localised description.
    /// </summary>
    public class EnumToolTipConverter : IValueConverter
    {
        #region public Methods
        /// <summary>
        /// Converts an <see cref="LapTimingParameterSourceType"/> to a tooltip
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or a value of another type fails this test and reaches the throw after
            // the if block.
            if (value is LapTimingParameterSourceType)
            {
                // The value is unboxed once so the switch can compare against the enum members
                // directly.
                var lapTimingParameterSourceType = ((LapTimingParameterSourceType)value);

                // Each case returns immediately, so there is no fall-through; a member added to
                // the enum needs its own case here or it reaches the default throw.
                switch (lapTimingParameterSourceType)
                {
                    case LapTimingParameterSourceType.BestLapNumber:
                        return Properties.Resources.BestLapToolTip;
                    case LapTimingParameterSourceType.BestLapMediaReset:
                        return Properties.Resources.BestLapMediaResetToolTip;
                    case LapTimingParameterSourceType.BestLapTime:
                        return Properties.Resources.BestLapTimeToolTip;
                    case LapTimingParameterSourceType.BestSplitMediaReset:
                        return Properties.Resources.BestLapMediaResetToolTip;
                    // CurrentLapNumber maps to the completed-laps tooltip, while the
                    // direction-aware variant below maps to the current-lap tooltip.
                    case LapTimingParameterSourceType.CurrentLapNumber:
                        return Properties.Resources.CompletedLapsToolTip;
                    case LapTimingParameterSourceType.CurrentLapNumberWithDirection:
                        return Properties.Resources.CurrentLapToolTip;
                    case LapTimingParameterSourceType.CurrentLapMediaReset:
                        return Properties.Resources.CurrentLapMediaResetToolTip;
                    case LapTimingParameterSourceType.CurrentLapTime:
                        return Properties.Resources.CurrentLapTimeToolTip;
                    case LapTimingParameterSourceType.CurrentSplitNumber:
                        return Properties.Resources.CurrentSplitToolTip;
                    case LapTimingParameterSourceType.CurrentSplitNumberWithDirection:
                        // These variants return string.Empty instead of throwing, so the binding
                        // receives a valid value with no text.
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentSplitNumberWithFinishLine:
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentSplitTime:
                        return Properties.Resources.CurrentSplitTimeToolTip;
                    case LapTimingParameterSourceType.LastLapTime:
                        return Properties.Resources.LastLapTimeToolTip;
                    case LapTimingParameterSourceType.PredictedLapTime:
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentSplitTimeWithFinishLine:
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentSplitTimeWithDirection:
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentLapTimeWithDirection:
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentSplitDelta:
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentSplitNumberWithFinishLineMediaReset:
                        return string.Empty;
                    case LapTimingParameterSourceType.CurrentLapDistance:
                        // The distance entries come from the NotTranslated resource class rather
                        // than Resources.
                        return Properties.NotTranslated.CurrentLapDistance;
                    case LapTimingParameterSourceType.CurrentSplitDistance:
                        return Properties.NotTranslated.CurrentSplitDistance;
                    default:
                        // Reached only by an enum member that has no case above.
                        throw new NotImplementedException();
                }
            }

            // Reached for null or any value that is not a LapTimingParameterSourceType.
            throw new NotImplementedException();
        }

        /// <summary>
        /// No conversion back
        /// </summary>
        /// <exception cref="System.NotImplementedException">No Convert Back</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only, so any two-way binding that writes back
            // through it throws.
            throw new NotImplementedException();
        }
        #endregion
    }
}
