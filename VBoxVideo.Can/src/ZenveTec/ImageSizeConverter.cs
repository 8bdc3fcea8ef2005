/*
 * Works out a width for each image from a window width and a collection of images, sharing the
 * width evenly and capping each share at 250.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ZenveTec
{
    public class ImageSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            const double defaultWidth = 250;

            double width = defaultWidth;

            // Both bound values must be present, or the 250 default is kept.
            if ((values.Length == 2) && (values[0] != DependencyProperty.UnsetValue) && (values[1] != DependencyProperty.UnsetValue))
            {
                double winWidth = (double)values[0];
                ReadOnlyCollection<Tuple<string, ImageSource, string>> images = values[1] as ReadOnlyCollection<Tuple<string, ImageSource, string>>;

                if ((winWidth != 0) && (images != null) && (images.Count > 0))
                {
                    winWidth -= 15 * images.Count; // Removing scrollbar width and margins

                    if (winWidth > 0)
                    {
                        width = winWidth / images.Count;
                    }
                }
            }

            return Math.Min(width, defaultWidth);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
