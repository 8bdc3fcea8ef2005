using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Racelogic.DataSource;
using ZenveTec.Settings;
using ZenveTec.Settings.Properties;

namespace ZenveTec
{
    /// <summary>
    /// This class generates the description to be shown in the CAN DDM channel settings
    /// </summary>
    public class MultiplexorDescriptionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns <see langword="null"/>, the valid <see langword="null"/> value is used.A return value of <see cref="T:System.Windows.DependencyProperty"/>.<see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding"/>.<see cref="F:System.Windows.Data.Binding.DoNothing"/> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string description = string.Empty;
            // An unset or null multiplexor type gives an empty description rather than a cast
            // error.
            if ((values[0] != null) && (values[0] != DependencyProperty.UnsetValue))
            {
                // values[0] must be a boxed MultiplexorType; any other type throws an
                // InvalidCastException here.
                MultiplexorType multiplexorType = (MultiplexorType)values[0];
                // Types other than Multiplexor and Multiplexed fall through and leave the
                // description empty.
                switch (multiplexorType)
                {
                    case MultiplexorType.Multiplexor:
                        description = Hd2Resources.SelectedChannelIsMultiplexor;
                        break;
                    case MultiplexorType.Multiplexed:
                        description = Hd2Resources.SelectedChannelIsMultiplexed;

                        // Add the multiplexor value
                        if ((values[1] != null) && (values[1] != DependencyProperty.UnsetValue))
                        {
                            // values[1] is expected to be a boxed float; null and UnsetValue are
                            // filtered out above, so Value never throws here.
                            float multiplexorValue = ((float?)values[1]).Value;
                            // Adds a second line with the multiplexor value, for example
                            // "...multiplexed" followed by the formatted value 3.
                            description += Environment.NewLine + string.Format(Hd2Resources.MultiplexorValue, multiplexorValue);
                        }
                        else
                        {
                            // A multiplexed channel always shows a value line, and uses the NotSet
                            // text when no value is bound.
                            description += Environment.NewLine + string.Format(Hd2Resources.MultiplexorValue, Hd2Resources.NotSet);
                        }

                        break;
                }
            }

            return description;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">An array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
