/*
 * Picks the header text for a refresh item: the Scanning resource when the bound value is boolean
 * true, the Refresh resource for false or any value failing the bool check.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Racelogic.Utilities;
using ZenveTec.Properties;

namespace ZenveTec
{
    internal class RefreshMenuItemHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value.IsOfType<bool>() || !(bool)value ? Resources.Refresh : Resources.Scanning;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; binding back throws.
            throw new NotSupportedException();
        }
    }
}
