using System;
using System.Globalization;
using System.Windows.Data;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Picks the label for the first range box from the chosen condition, so the same box can be
    /// shown as a minimum or as a single value.
    /// </summary>
    public class LogConditionRangeLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // between compares against a minimum, while every other condition compares against one
            // value. The cast throws if the bound value is not a LogCondition.
            return (LogCondition)value == LogCondition.between ?
                Resources.Minimum :
                Resources.Value;
        }

        /// <summary>
        /// The binding only flows one way, so converting back is never expected.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
