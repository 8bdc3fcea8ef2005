/*
 * Picks the label for a signal's scale setting, either Scale or Cylinders, and returns it as text
 * or turns it into a Visibility so one of two elements shows.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using ZenveTec.Settings;
using ZenveTec.Settings.Properties;

namespace ZenveTec
{
    public class ScaleCylindersTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string scaleValue = Hd2Resources.Scale;
            // Only an RlModule signal from source file "MICIN01" named "Revs" (any case) gets
            // Cylinders; any other value, null included, keeps Scale.
            if (value is CanSignal signal &&
                signal.Source == CanOrBluetoothSourceType.RlModule &&
                string.Equals(signal.SourceFile, "MICIN01") &&
                string.Equals("Revs", signal.Signal.Name, StringComparison.OrdinalIgnoreCase))
            {
                scaleValue = Hd2Resources.Cylinders;
            }

            // String targets get the label itself; other targets, such as Visibility, fall
            // through.
            if (targetType == typeof(string))
            {
                return scaleValue;
            }

            // Needs a string parameter: "scale" (any case) shows the element for Scale, any other
            // word shows it for Cylinders.
            string paramString = ((string)parameter).ToLower();
            if (paramString == "scale")
            {
                return string.Equals(scaleValue.ToLower(), Hd2Resources.Scale.ToLower())
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            else
            {
                return string.Equals(scaleValue.ToLower(), Hd2Resources.Cylinders.ToLower())
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Binding is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
