using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenveTec
{
    /// <summary>
    /// Checks a radio button when the bound value equals the button's parameter, and gives the
    /// parameter back when the button is checked (CanSignalPropertiesControl: byte order and data
    /// format of the signal being edited).
    /// </summary>
    public class CheckedWhenEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking a button leaves the value to the button that is checked instead.
            return value is true ? parameter : Binding.DoNothing;
        }
    }
}
