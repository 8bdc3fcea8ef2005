/*
 * One-way WPF converter that multiplies a bound double by 2048; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenveTec
{
    public class GbToKbConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, 1.5 gives 3072. The unboxing cast throws unless the value is a boxed
            // double.
            return (double)value * 1024 * 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
