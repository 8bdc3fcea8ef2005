using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Gives the lower or upper limit for a range input. The limit depends on the condition in
    /// values[0], and for between on the number in values[1]. The ConverterParameter chooses which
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
            // For equal, below and below_equal, asking for "Maximum" gives +infinity and any other
            // parameter gives -infinity. For above and above_equal, asking for "Minimum" gives
            // -infinity and any other parameter gives +infinity. between passes values[1] through.
            // Any other condition throws.
            return ((LogCondition)values[0]) switch
            {
                LogCondition.equal or LogCondition.below or LogCondition.below_equal => string.Equals((string)parameter, "Maximum") ? Double.PositiveInfinity : Double.NegativeInfinity,
                LogCondition.above or LogCondition.above_equal => string.Equals((string)parameter, "Minimum") ? Double.NegativeInfinity : Double.PositiveInfinity,
                LogCondition.between => (double)values[1],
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
