using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>This class is used to work out if we display the time or the date.</summary>
    public class TimeStampFormatVisibilityConverter : IMultiValueConverter
    {
        /// <summary>Determines whether to display the time or the date, or both..</summary>
        /// <param name="values">The input values, first in case we aren't using timestamp, second is which timestamp we are displaying.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">The parameter for what we are trying to display, time or date.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The visibility of the element.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;

            // values[0] is cast unchecked, so an unset binding throws here. A disabled timestamp
            // hides both time and date.
            if ((bool)values[0])
            {
                //timestamp is enabled
                TimeStampFormat format = (TimeStampFormat)values[1];

                // The parameter picks which half this element is. An unknown parameter leaves it
                // collapsed.
                switch ((string)parameter)
                {
                    case "Time":
                        {
                            // Time shows for every format except Date-only, so a format combining
                            // both shows time and date.
                            if (format != TimeStampFormat.Date)
                            {
                                visibility = Visibility.Visible;
                            }
                            else
                            {
                                visibility = Visibility.Collapsed;
                            }
                        }
                        break;
                    case "Date":
                        {
                            // Date is the mirror image: it shows for every format except
                            // Time-only.
                            if (format != TimeStampFormat.Time)
                            {
                                visibility = Visibility.Visible;
                            }
                            else
                            {
                                visibility = Visibility.Collapsed;
                            }
                        }
                        break;
                }
            }

            return visibility;
        }

        /// <summary>Not supported for this converter.</summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetTypes">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <exception cref="NotImplementedException">This exception is not supported for this converter.</exception>
        /// <returns>Nothing as we throw.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Not supported by this converter.
            throw new NotImplementedException();
        }
    }
}
