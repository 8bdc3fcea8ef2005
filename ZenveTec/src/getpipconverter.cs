/*
 * Picks, from a collection of picture-in-picture items, the one whose Index equals the integer in
 * the converter parameter. It returns DependencyProperty.UnsetValue when the value is not such a
 * collection, the parameter does not parse, or no item matches. With duplicate indexes the first
 * match wins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenveTec.Settings;
using Racelogic.WPF.Utilities;
using System.Windows.Data;

namespace ZenveTec
{
    class GetPiPConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<IPictureInPicture> pips)
            {
                if (parameter is string index && Int32.TryParse(index, out int i) && pips.Any(p => p.Index == i))
                {
                    return pips.First(p => p.Index == i);
                }
            }
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
