/*
 * Supplies WPF binding converters that turn settings and data values into brushes, display text
 * and images. Several of them read shared entries from Application.Current.Resources, such as
 * GeneralSettings, CanvasBackgroundBrush and MenuImageSize, so those resources must exist before
 * any binding evaluates. The multi-value converters identify their inputs by position, so the
 * order of bindings in the markup matters. Only HardwareFlagsToBoolConverter converts back; each
 * other ConvertBack throws NotImplementedException, so these bindings must be one-way.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Racelogic.Core;
using Racelogic.DataSource;
using ZenveTec.Comms;
using ZenveTec.Settings;
using ZenveTec.Settings.Properties;

namespace ZenveTec;

/// <summary>
/// Builds a VisualBrush from four positional values: a bool that shows or hides grid lines, a
/// GridSpacingType whose numeric value is the spacing, the rendered Size, and an optional
/// BitmapImage drawn beneath the lines.
/// </summary>
public class GridLinesBrushConverter : IMultiValueConverter
{
    #region Public Methods

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        VisualBrush brush = null;
        // If the first three values have the wrong types, for example while a binding is still
        // unset, no brush is built and null is returned.
        if (values[0] is bool && values[1] is GridSpacingType && values[2] is Size)
        {
            var spacing = (uint)(GridSpacingType)values[1];
            var renderedSize = (Size)values[2];

            brush = new VisualBrush();

            var rectangle = new Grid
            {
                Width = renderedSize.Width,
                Height = renderedSize.Height,
                SnapsToDevicePixels = true
            };

            //Add a solid brush to the background of the grid, so we can see the background colour
            rectangle.Background = (SolidColorBrush)Application.Current.Resources["CanvasBackgroundBrush"];

            // When a fourth value is present and not null, it must be a BitmapImage or the cast
            // throws. It is added before the lines, so the lines draw on top of it.
            if (values.Length == 4 && values[3] != null)
            {
                var backgroundImage = new Image
                {
                    Stretch = Stretch.UniformToFill,
                    Source = (BitmapImage)values[3]
                };
                rectangle.Children.Add(backgroundImage);
            }

            if ((bool)values[0])
            {
                // Lines start one spacing in and stop before the edge. For a width of 100 and a
                // spacing of 25, vertical lines are drawn at 25, 50 and 75, but not at 0 or 100.
                for (double i = spacing; i < renderedSize.Width; i += spacing)
                    rectangle.Children.Add(new Line
                    {
                        X1 = i,
                        Y1 = 0.0,
                        X2 = i,
                        Y2 = renderedSize.Height,
                        Stroke = Brushes.White,
                        StrokeThickness = 1.0,
                        SnapsToDevicePixels = false
                    });
                for (double j = spacing; j < renderedSize.Height; j += spacing)
                    rectangle.Children.Add(new Line
                    {
                        X1 = 0.0,
                        Y1 = j,
                        X2 = renderedSize.Width,
                        Y2 = j,
                        Stroke = Brushes.White,
                        StrokeThickness = 1.0,
                        SnapsToDevicePixels = false
                    });
            }
            //use a grid with lines on
            brush.Visual = rectangle;
        }
        return brush;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}

//End Class

public class HardwareFlagsToBoolConverter : IValueConverter
{
    #region Public Methods

    /// <summary>
    /// Returns true only when every bit in the parameter is set in the value. With a value of A|B,
    /// a parameter of A gives true and a parameter of A|C gives false. A value that is not
    /// HardwareLogFlags gives false.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var selected = false;
        if (value is HardwareLogFlags)
        {
            selected = ((HardwareLogFlags)value & (HardwareLogFlags)parameter) == (HardwareLogFlags)parameter;
        }

        return selected;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The checkbox state alone cannot rebuild the whole flag set, so the current flags are
        // read from the shared GeneralSettings. Only the parameter's bits are set or cleared, and
        // all other bits are kept.
        var currentFlags = ((GeneralSettings)Application.Current.Resources["GeneralSettings"]).Logging.HardwareLog;
        if ((bool)value)
        {
            currentFlags |= (HardwareLogFlags)parameter;
        }
        else
        {
            currentFlags &= ~(HardwareLogFlags)parameter;
        }

        return currentFlags;
    }

    #endregion
}

//End Class

public class ImageFlipInformationConverter : IValueConverter
{
    #region Public Methods

    /// <summary>
    /// The bound value takes priority. The converter parameter is used only when the value is not
    /// an ImageFlipOption, and null is returned if neither is one.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string information = null;
        if (value is ImageFlipOption)
        {
            var flip = (ImageFlipOption)value;
            information = GetImageFlipInformation(flip);
        }
        else if (parameter is ImageFlipOption)
        {
            var flip = (ImageFlipOption)parameter;
            information = GetImageFlipInformation(flip);
        }

        return information;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Maps each flip option to its localised subtitle; any option not listed here gives null.
    /// </summary>
    private string GetImageFlipInformation(ImageFlipOption flip)
    {
        switch (flip)
        {
            case ImageFlipOption.Auto:
                return Hd2Resources.VideoImageFlip_Auto_Subtitle;
            case ImageFlipOption.Standard:
                return Hd2Resources.VideoImageFlip_Standard_Subtitle;
            case ImageFlipOption.RearView:
                return Hd2Resources.VideoImageFlip_RearView_Subtitle;
            case ImageFlipOption.InvertedMount:
                return Hd2Resources.VideoImageFlip_InvertedMount_Subtitle;
            case ImageFlipOption.RearViewInvertedMount:
                return Hd2Resources.VideoImageFlip_RearViewInvertedMount_Subtitle;
            default:
                return null;
        }
    }

    #endregion
}

//End Class

public class ImageNameConverter : IValueConverter
{
    #region Public Methods

    /// <summary>
    /// Produces either a display name or a text brush for an image path, depending on targetType.
    /// The same binding can therefore feed both a text property and a foreground property.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var imageName = "";
        var imageBrush = Brushes.Black;

        var generalSettings = (GeneralSettings)Application.Current.Resources["GeneralSettings"];
        var path = value as string;

        if (!string.IsNullOrEmpty(path))
        {
            // A path that exists on disk is shown by its file name. A path that does not exist
            // gives an empty name unless it is the literal "RedDot", which is named by the current
            // video format.
            if (File.Exists(path))
            {
                imageName = System.IO.Path.GetFileName(path);
            }
            else
            {
                if (string.Equals(path, "RedDot"))
                {
                    imageName = generalSettings.Video.Format == VideoFormatType.Hd1920x1080 ? "Red Dot 1080.png" : "Red Dot 720.png";
                }
            }
        }
        else
        {
            // With no path, the parameter picks a placeholder. "NotSet" also turns the brush red,
            // and any other parameter, including "noExtension", falls to the Blank text.
            path = parameter as string;
            switch (path)
            {
                case "NotSet":
                    imageName = Properties.Resources.NotSet;
                    imageBrush = Brushes.Red;
                    break;
                case "RedDot":
                    imageName = generalSettings.Video.Format != VideoFormatType.Hd1920x1080 ? "Red Dot 720.png" : "Red Dot 1080.png";
                    break;
                default:
                    imageName = Properties.Resources.Blank;
                    break;
            }
        }

        if (targetType == typeof(string))
        {
            // For example, an existing path ending in logo.png with the parameter "noExtension"
            // returns "logo"; without that parameter it returns "logo.png".
            return string.Equals((string)parameter, "noExtension") ? System.IO.Path.GetFileNameWithoutExtension(imageName) : imageName;
        }

        return imageBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}

//End Class

public class PerformanceTestUnitsConverter : IMultiValueConverter
{
    #region Public Methods

    /// <summary>
    /// Expects exactly two values, a PerformanceTest and a PerformanceTestDisplayType, and returns
    /// the unit label for that display. If an input is missing or unset, or the display type is not
    /// listed, it returns an empty string.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var returnValue = string.Empty;
        if (values.Length == 2 && values[0] != DependencyProperty.UnsetValue && values[0] != null &&
            values[1] != DependencyProperty.UnsetValue)
        {
            if (values[0] is PerformanceTest test)
            {
                switch ((PerformanceTestDisplayType)values[1])
                {
                    case PerformanceTestDisplayType.TimeTaken:
                    case PerformanceTestDisplayType.BestTimeTaken:
                        returnValue = Properties.Resources.Seconds;
                        break;
                    case PerformanceTestDisplayType.VelocityMax:
                    case PerformanceTestDisplayType.VelocityAverage:
                    case PerformanceTestDisplayType.VelocityEnd:
                        returnValue = test.SpeedUnits.LocalisedString(false);
                        break;
                    case PerformanceTestDisplayType.Distance:
                        returnValue = test.DistanceUnits.LocalisedString(false);
                        break;
                    // Peak acceleration is always labelled in metres per second squared, whatever
                    // units the test uses.
                    case PerformanceTestDisplayType.PeakAcceleration:
                        returnValue = AccelerationUnit.MetresPerSecondSquared.LocalisedString(false);
                        break;
                }
            }
        }

        return returnValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}

//End Class

public class PreviewMenuItemBackgroundConverter : IMultiValueConverter
{
    #region Public Methods

    /// <summary>
    /// values[0] is a bool and values[1] is an item that may be unbound. Each non-highlighted
    /// result is a fully transparent brush (alpha 0), so the background disappears rather than
    /// turning white.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // When the second binding has no value, the bool decides: true gives the brush passed as
        // the parameter.
        if (values[1] == DependencyProperty.UnsetValue)
        {
            return (bool)values[0]
                ? (SolidColorBrush)parameter
                : new SolidColorBrush(Color.FromArgb(0, 0xFF, 0xFF, 0xFF));
        }

        // Once the second value is bound, only a VBoxVideoNetwork item is highlighted, and the
        // bool is ignored.
        if (values[1] is VBoxVideoNetwork)
        {
            return (SolidColorBrush)parameter;
        }

        return new SolidColorBrush(Color.FromArgb(0, 0xFF, 0xFF, 0xFF));
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}

//End Class

public class ReadOnlyCollectionIndexConverter : IMultiValueConverter
{
    #region Public Methods

    /// <summary>
    /// Returns the 1-based position of values[1] within the collection in values[0] as text. An
    /// item that is not found gives "0", because IndexOf returns -1, and unusable inputs give an
    /// empty string.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length == 2 && values[0] != null && values[1] != null)
        {
            if (values[1] is PerformanceTest)
            {
                // The PerformanceTest collection must be an ObservableCollection. It is wrapped in
                // a ReadOnlyCollection view so that both item kinds can share the generic helper.
                var collection = (ObservableCollection<PerformanceTest>)values[0];
                var test = values[1] as PerformanceTest;

                return GetReadOnlyCollectionIndex(new ReadOnlyCollection<PerformanceTest>(collection), test);
            }

            if (values[1] is CanSignal)
            {
                var collection = (ReadOnlyCollection<CanSignal>)values[0];
                var signal = values[1] as CanSignal;

                // An invalid CAN signal shows no number at all rather than its position.
                if (!signal.IsValid)
                {
                    return "";
                }

                return GetReadOnlyCollectionIndex(collection, signal);
            }
        }

        return "";
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// For example, the third item gives IndexOf 2, which is shown as "3".
    /// </summary>
    private static string GetReadOnlyCollectionIndex<T>(ReadOnlyCollection<T> collection, T item)
    {
        return (collection.IndexOf(item) + 1).ToString();
    }

    #endregion
}

//End Class

public class SettingsMenuIconConverter : IValueConverter
{
    #region Public Methods

    /// <summary>
    /// Builds a fresh menu icon on each call. Its width comes from the MenuImageSize resource,
    /// which must be stored as a double or the unboxing throws.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var image = new Image
        {
            Stretch = Stretch.Uniform,
            Width = (double)Application.Current.Resources["MenuImageSize"],
            Margin = new Thickness(5, 2, 5, 2)
        };

        if ((bool)value)
        {
            // A true value always shows the tick image, and the parameter is ignored.
            image.Source = BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/tick.png"));
        }
        else
        {
            if (parameter != null)
            {
                // A false value shows the image file named by the parameter from the same Images
                // folder.
                image.Source = BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/" + (parameter as string)));
            }
            else
            {
                // With no parameter, a tick is loaded but Hidden rather than Collapsed. It keeps
                // its layout space, so unticked items stay aligned with ticked ones.
                image.Source = BitmapFrame.Create(new Uri("pack://application:,,,/VBOXVideo;component/Images/tick.png"));
                image.Visibility = Visibility.Hidden;
            }
        }

        return image;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    #endregion
}

//End Class
