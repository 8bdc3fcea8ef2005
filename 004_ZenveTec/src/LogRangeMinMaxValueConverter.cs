using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Gives the lower or upper limit for a range input. The limit depends on the condition in
    /// values[0], and for Changed on the number in values[1]. The ConverterParameter chooses which
    /// limit is asked for, "Minimum" or "Maximum".
    /// </summary>
    public class LogRangeMinMaxValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While the binding is still being set up, any input can be UnsetValue. Returning 0
            // then avoids a failed cast.
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == DependencyProperty.UnsetValue) { return 0; }
            }
            // For Equal, NotEqual and Within, asking for "Maximum" gives +infinity and any other
            // parameter gives -infinity. For GreaterThan and GreaterThanOrEqual, asking for
            // "Minimum" gives -infinity and any other parameter gives +infinity. Changed passes
            // values[1] through. Any other condition throws.
            return ((LogCondition)values[0]) switch
            {
                LogCondition.Equal or LogCondition.NotEqual or LogCondition.Within => string.Equals((string)parameter, "Maximum") ? Double.PositiveInfinity : Double.NegativeInfinity,
                LogCondition.GreaterThan or LogCondition.GreaterThanOrEqual => string.Equals((string)parameter, "Minimum") ? Double.NegativeInfinity : Double.PositiveInfinity,
                LogCondition.Changed => (double)values[1],
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// The binding only flows one way, so converting back is never expected.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
