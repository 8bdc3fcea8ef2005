using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>This class is used to work out if the data source can be edited. It can't be edited if any signal uses a source other than CAN or bluetooth.</summary>
    public class VboxDataSourceEnabledConverter : IValueConverter
    {
        /// <summary>Determines if the data source is enabled or not, taking into account the source of CAN for the signals if used.</summary>
        /// <param name="value">The first input from the CAN observable collection.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>true if if the data source is enable, otherwise false.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset binding, a non-collection value or an empty collection leaves the source
            // editable.
            bool enabled = true;

            if (value != DependencyProperty.UnsetValue)
            {
                if (value is ObservableCollection<CanSignal> && ((ObservableCollection<CanSignal>)value).Count > 0)
                {
                    ObservableCollection<CanSignal> signals = (ObservableCollection<CanSignal>)value;

                    // One signal with a source other than CAN or Bluetooth is enough to lock the
                    // source, so the loop stops at the first match.
                    foreach (CanSignal signal in signals.Where(s => s.Source != CanOrBluetoothSourceType.CanDatabase && s.Source != CanOrBluetoothSourceType.BluetoothObd))
                    {
                        enabled = false;
                        break;
                    }
                }
            }

            return enabled;
        }

        /// <summary>Not supported for this converter.</summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <exception cref="NotImplementedException">This exception is not supported for this converter.</exception>
        /// <returns>Nothing as we throw.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Not supported by this converter.
            throw new NotImplementedException();
        }
    }
}
