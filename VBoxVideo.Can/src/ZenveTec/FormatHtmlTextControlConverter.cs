using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ZenveTec
{
    /// <summary>
    /// A converter that changes the key text specified by a control and changes the '<' and '>' signs to '[' and ']'.
    /// </summary>
    public class FormatHtmlTextControlConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values become null, and null or empty strings are returned unchanged.
            string convertedValue = value as string;

            if (!string.IsNullOrEmpty(convertedValue))
            {
                List<string> tagsFound = new List<string>();

                // This loop pulls out any strings that have both a '<' sign and a '>' sign (i.e. a CAN or plugin string)
                string remainingString = convertedValue;
                // Scans left to right for each '<' that comes before the next '>'; a '>' ahead of
                // the first '<' ends the scan, so later tags in that text are left untouched.
                while (remainingString.Contains('<') && remainingString.Contains('>') && remainingString.IndexOf('<') < remainingString.IndexOf('>'))
                {
                    // Takes everything from the first '<' to the first '>' inclusive, for example
                    // "<CAN \"Speed\">" from "a <CAN \"Speed\"> b".
                    string htmlTag = remainingString.Substring(remainingString.IndexOf('<'), remainingString.IndexOf('>') + 1 - remainingString.IndexOf('<'));

                    // Each distinct tag is kept only once, since the Replace below rewrites every
                    // occurrence at once.
                    if (!tagsFound.Contains(htmlTag))
                    {
                        tagsFound.Add(htmlTag);
                    } 

                    // Drops text up to and including the '>' so the next pass finds the following
                    // tag.
                    remainingString = remainingString.Remove(0, remainingString.IndexOf('>') + 1);
                }

                foreach (string tagFound in tagsFound)
                {
                    // This removes any '"' marks, and then changes the '<' to '[' and the '>' with ']' signs
                    remainingString = tagFound.Replace('<', '[').Replace('>', ']').Replace("\"", "");

                    // Replaces every occurrence of the tag in the original text, so "<CAN
                    // \"Speed\">" becomes "[CAN Speed]" everywhere it appears.
                    convertedValue = convertedValue.Replace(tagFound, remainingString);
                }
            }

            return convertedValue;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
