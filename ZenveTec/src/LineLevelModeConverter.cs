using System;
using System.Globalization;
using System.Windows.Data;
using Racelogic.Core.Win;

namespace ZenveTec
{
    /// <summary>
    /// Converter for the line level events.
    /// </summary>
    internal class LineLevelModeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a line level value to its selection index (0 low, 1 high, 2 mixed).
        /// </summary>
        /// <param name="value">The value produced by the binding.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool mode)
            {
                return mode ? 1 : 0;
            }

            // A null value, which means the channels differ, selects the third "mixed" entry.
            return 2;
        }

        /// <summary>
        /// Converts back a selection index to a <see cref="bool"/>.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid <see langword="null" /> value is used.
        /// </returns>
        /// <exception cref="System.ArgumentException">LineLevelModeConverter - value not handled.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverse of Convert; index 2 gives null, and any other index or non-int throws
            // ArgumentException.
            if (value is int lineLevelMode)
            {
                switch (lineLevelMode)
                {
                    case 0:
                        return false;
                    case 1:
                        return true;
                    case 2:
                        return null;
                    default:
                        throw new ArgumentException("LineLevelModeConverter - value not handled.");
                }
            }

            throw new ArgumentException("LineLevelModeConverter - value not handled.");
        }
    }
}
