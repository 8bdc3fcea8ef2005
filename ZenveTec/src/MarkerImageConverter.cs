/*
 * Turns a background image path and an element into the visual used to preview a marker. An
 * existing image file becomes an Image capped at the red-dot size for the current video format.
 * Otherwise the result is an ellipse in the element's colour, at the red-dot image size, already
 * measured and arranged. Any element other than a MarkerElement or TrackElement gives null, and
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ZenveTec.Settings;

namespace ZenveTec
{
    public class MarkerImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[1] is the element and values[0] is its background image path, so at least two
            // values must be supplied.
            if (values[1] is MarkerElement || values[1] is TrackElement)
            {
                if (values[0] is string backgroundImage && File.Exists(backgroundImage))
                {
                    // Uniform stretch with DownOnly shrinks a large image to fit the dot size but
                    // never enlarges a small one.
                    Size redDotSize = MarkerElement.RedDotSize;
                    return new Image()
                    {
                        Width = redDotSize.Width,
                        Height = redDotSize.Height,
                        Stretch = Stretch.Uniform,
                        StretchDirection = System.Windows.Controls.StretchDirection.DownOnly,
                        Source = BitmapFrame.Create(new Uri(backgroundImage))
                    };
                }
                else
                {
                    // Red is used only if neither element type matches, which the check above
                    // rules out.
                    Color colour = Colors.Red;
                    if (values[1] is MarkerElement marker)
                    {
                        colour = marker.Colour;
                    }
                    else if (values[1] is TrackElement track)
                    {
                        colour = track.PositionColour;
                    }
                    Helper.GetImageSize(new Uri(((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Video.Format == VideoFormatType.Hd1920x1080 ? "pack://application:,,,/VBOXVideo;component/Images/Red Dot 1080.png" : "pack://application:,,,/VBOXVideo;component/Images/Red Dot 720.png"), out double width, out double height);
                    Ellipse ellipse = new Ellipse() { Fill = new SolidColorBrush(colour), Width = width, Height = height };
                    // Measured and arranged here so the ellipse already has a layout size when it
                    // is returned.
                    ellipse.Measure(new Size(width, height));
                    ellipse.Arrange(new Rect(0, 0, width, height));
                    return ellipse;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
