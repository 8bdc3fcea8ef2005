/*
 * Maps a bound items source to a visibility: null or DependencyProperty.UnsetValue gives Visible,
 * any other value gives Collapsed, so the bound element shows only while the source is absent.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZenveTec
{
    internal class ItemsSourceLoadingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null || value == DependencyProperty.UnsetValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; binding back throws.
            throw new NotSupportedException();
        }
    }
}
