using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenveTec
{
    /// <summary>This converter is used to calculate the zoom to fit to the size of the control it is displayed in.</summary>
    public class ZoomToFitConverter : IMultiValueConverter
    {
        /// <summary>Determines the zoom to fit based on the scene size and the layer control actual width and actual height.</summary>
        /// <param name="values">The values passed to the converter.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The calculated zoom to fit percentage.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double value = 1.0;
            // values[3] is not checked for UnsetValue and is cast straight to double, so an unset
            // height throws.
            if ((values[0] != DependencyProperty.UnsetValue) &&
                (values[1] != DependencyProperty.UnsetValue) &&
                (values[2] != DependencyProperty.UnsetValue) &&
                (values[1] != null))// layer control can return a null size
            {
                Size Size = (Size)values[1];
                double width = (double)values[2];    
                double height = (double)values[3];

                // The smaller ratio keeps the whole scene inside the control. A zero-sized scene
                // divides to infinity or NaN, not an exception.
                value = Math.Min(width / Size.Width, height / Size.Height);
            }

            return value;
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
