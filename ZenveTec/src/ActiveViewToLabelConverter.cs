/*
 * Turns the bound view type into title-bar text, using the bound element for scene views. Some
 * view types map to a fixed localized resource string, others to the localized name of the view
 * type itself, and unknown cases give an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Racelogic.Core;
using ZenveTec.Properties;

namespace ZenveTec
{
    /// <summary>
    /// Convert the active view into a text value suitable for showing in the title bar
    /// </summary>
    public class ActiveViewToLabelConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If the first bound value is not a ViewType, for example because it is still unset,
            // the result is an empty string.
            if (values[0] is ViewType)
            {
                switch ((ViewType)values[0])
                {
                    case ViewType.General:
                        return Resources.FileNameSettings;

                    case ViewType.Scene:
                        // Only the Scene case reads the second bound value. When that value is not
                        // an Element, the view type's own localized name is used instead.
                        if (values[1] is Element element)
                        {
                            return element.ElementType.LocalisedString();
                        }

                        return ((ViewType)values[0]).LocalisedString();

                    case ViewType.CAN:
                    case ViewType.OBD:
                        return Resources.ChannelSettings;

                    case ViewType.LapTiming:
                    case ViewType.PictureInPicture:
                        return ((ViewType)values[0]).LocalisedString();

                    case ViewType.MathsChannels:
                        return Resources.Units;

                    case ViewType.PerformanceTests:
                        return Resources.Options;

                    default:
                        return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; any attempt to bind back throws.
            throw new System.NotSupportedException();
        }
    }
}
