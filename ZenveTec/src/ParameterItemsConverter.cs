/*
 * Multi-value converter that picks the list of available parameter sources for a bound Element.
 * The list depends on whether the element's parameter comes from GNSS or from lap timing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Racelogic.Core;
using ZenveTec.Settings;

namespace ZenveTec
{
    internal class ParameterItemsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first value is read below, but an unset value in either slot yields null.
            if (values[0] == DependencyProperty.UnsetValue ||
                values[1] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            var element = values[0] as Element;
            if (element == null || element.Parameter == null)
            {
                return null;
            }

            switch (element.Parameter.ParameterSource)
            {
                case ParameterSourceType.Gnss:
                    return element.Parameter.AvailableGpsParameterSource;
                case ParameterSourceType.LapTiming:
                    return element.Parameter.AvailableLapTimingSource;
            }
            // Any other ParameterSourceType gets no items list.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; writing back throws.
            throw new NotImplementedException();
        }
    }
}
