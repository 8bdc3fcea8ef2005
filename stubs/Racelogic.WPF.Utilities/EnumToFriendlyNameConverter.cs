// Stand-in for the outside library's Racelogic.WPF.Utilities.EnumToFriendlyNameConverter (not served by any registry).
// Shows an enum value by its localised description (its LocalizableDescription or Description attribute).
using System;
using System.Globalization;
using System.Windows.Data;
using Racelogic.Core;

namespace Racelogic.WPF.Utilities
{
    public class EnumToFriendlyNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum e)
            {
                return e.LocalisedString();
            }

            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
