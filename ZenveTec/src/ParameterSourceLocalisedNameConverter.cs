/*
 * Turns a ParameterSourceType into display text. Most sources use their localised enum name, while
 * the CAN sources can show the bus name configured in the CanSettings application resources.
 */
using Racelogic.Core;
using Racelogic.Utilities;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenveTec
{
    internal class ParameterSourceLocalisedNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Settings.ParameterSourceType)
            {
                var source = (Settings.ParameterSourceType)value;

                switch (source)
                {
                    case Settings.ParameterSourceType.Can:
                        // Only HD1 shows the configured bus name for the first bus;
                        // every other product shows the localised enum name.
                        return UserSettings.SelectedProduct != Settings.ProductType.HD1 ? source.LocalisedString() : ((CanSettings)Application.Current.Resources["CanSettings"]).BusName;
                    case Settings.ParameterSourceType.CanBus2:
                        // The second bus shows its configured name for every product, unlike the
                        // first bus above.
                        return ((CanSettings)Application.Current.Resources["CanSettings2"]).BusName;
                    default:
                        return source.LocalisedString();
                }
            }

            // Null or a non-enum value gives an empty string rather than an exception.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; writing back throws.
            throw new NotImplementedException();
        }
    }
}
