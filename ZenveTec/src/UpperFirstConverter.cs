using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenveTec
{
    /// <summary>This class is used to convert all the characters to lower case except for the first character which is converted to upper case.</summary>
    class UpperFirstConverter : IValueConverter
    {
        /// <summary>Converts all the characters to lower case except for the first character which is converted to upper case.</summary>
        /// <param name="value">The input value to be converted as string.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The converted string or an empty string if the input value is null or empty.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string input becomes null through as, and is handled like empty text.
            string text = value as string;
            // Whitespace-only text also returns an empty string, so text[0] is always a visible
            // character.
            if(! string.IsNullOrWhiteSpace(text))
            {
                // ToUpper and ToLower use the current culture. For example, "SPEED" becomes
                // "Speed" and "a" becomes "A".
                return $"{char.ToUpper(text[0]) + (text.Length > 1 ? text.Substring(1).ToLower() : string.Empty)}";
            }
            return "";
        }

        /// <summary>Not supported for this converter.</summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <exception cref="NotImplementedException">This exception is not supported for this converter.</exception>
        /// <returns>Nothing as we throw.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Not supported by this converter.
            throw new NotImplementedException();
        }
    }
}
