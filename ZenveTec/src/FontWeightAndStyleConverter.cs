/*
 * Turns a bound value into a font weight, a font style or a brush, depending on the parameter
 * string. The value must be a bool for weight and style and a Color for a brush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ZenveTec
{
    /// <summary>
    /// Convert a boolean into a font weight
    /// </summary>
    public class FontWeightAndStyleConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter match is exact and case-sensitive; a null or unknown parameter throws
            // ArgumentException.
            switch (parameter as string)
            {
                case "FontWeight":
                    return (bool)value ? FontWeights.Bold : FontWeights.Normal;
                case "FontStyle":
                    return (bool)value ? FontStyles.Italic : FontStyles.Normal;

                case "Colour":
                    // Each conversion creates a new brush.
                    return new SolidColorBrush((Color)value);

                default:
                    throw new ArgumentException("parameter not handled");
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
