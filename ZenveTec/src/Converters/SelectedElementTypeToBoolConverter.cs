/*
 * Yields true only when a bound Element's type equals the ElementType given as the converter
 * parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec.Converters
{
    public class SelectedElementTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, a parameter that is not an ElementType, or an undeclared cast value
            // such as (ElementType)999 all give false.
            return value is Element element && parameter is ElementType type && Enum.IsDefined(typeof(ElementType), type) && element.ElementType == type;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
