/*
 * Decides whether a units label of a given kind is shown for the selected parameter, for use as a
 * single-value WPF binding converter. The converter parameter names the unit kind ("Distance",
 * "Speed" or "Acceleration"), and the bound value is a parameter enum. Convert branches first on
 * the runtime type of the value, then on the unit kind, and returns Visible only for the listed
 * members of that type. Anything else yields Collapsed, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>This class is used to work out which units to show for the selected parameter.</summary>
    public class UnitsVisibleConverter : IValueConverter
    {
        /// <summary>Determines the visibility of the element.</summary>
        /// <param name="value">The input value.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">The input value as a string.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The visibility of the element.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null, empty or non-string parameter skips every branch and reaches the final
            // Collapsed.
            if (parameter is string && !string.IsNullOrEmpty((string)parameter))
            {
                // The type tests both pick the enum family and reject null or
                // DependencyProperty.UnsetValue, since neither passes any test.
                if (value is GpsParameterSourceType)
                {
                    GpsParameterSourceType source = (GpsParameterSourceType)value;

                    switch ((string)parameter)
                    {
                        case "Distance":
                            // Height, Distance and both position axes take distance units.
                            // Example: Height with "Distance" returns Visible, and Height with
                            // "Speed" returns Collapsed.
                            return (source == GpsParameterSourceType.Height || source == GpsParameterSourceType.Distance || source == GpsParameterSourceType.PositionX || source == GpsParameterSourceType.PositionY) ? Visibility.Visible : Visibility.Collapsed;
                        case "Speed":
                            switch (source)
                            {
                                case GpsParameterSourceType.Speed:
                                case GpsParameterSourceType.CommandedSpeed:
                                    return Visibility.Visible;
                                default:
                                    return Visibility.Collapsed;
                            }
                        case "Acceleration":
                            // Only the three acceleration axes qualify, and GPS is the only enum
                            // family that has an "Acceleration" case.
                            if (source == GpsParameterSourceType.LateralAcc || source == GpsParameterSourceType.Verticalacc || source == GpsParameterSourceType.LongitudinalAcc)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                return Visibility.Collapsed;
                            }

                        default:
                            // An unrecognised unit name returns Collapsed instead of throwing.
                            return Visibility.Collapsed;
                    }
                }
                else if (value is LapTimingParameterSourceType)
                {
                    LapTimingParameterSourceType source = (LapTimingParameterSourceType)value;

                    // Lap timing handles speed and distance units only, so "Acceleration" falls to
                    // the default.
                    switch ((string)parameter)
                    {
                        case "Speed":
                            switch (source)
                            {
                                case LapTimingParameterSourceType.FastestSpeed:
                                case LapTimingParameterSourceType.SlowestSpeed:
                                case LapTimingParameterSourceType.AverageSpeed:
                                    return Visibility.Visible;
                                default:
                                    return Visibility.Collapsed;
                            }
                        case "Distance":
                            // These are the same two members that the text format converter sends
                            // to DecimalOptions.
                            if (source == LapTimingParameterSourceType.CurrentLapDistance || source == LapTimingParameterSourceType.CurrentSectorTotal)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                return Visibility.Collapsed;
                            }

                        default:
                            return Visibility.Collapsed;
                    }
                }
                else if (value is StaticTargetSourceType)
                {
                    StaticTargetSourceType source = (StaticTargetSourceType)value;

                    // Static targets only offer distance units. For any other parameter this
                    // branch returns nothing and control falls through to the final Collapsed.
                    if ((string)parameter == "Distance")
                    {
                        return source == StaticTargetSourceType.Distance ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                else if (value is OledParameterSourceType)
                {
                    OledParameterSourceType source = (OledParameterSourceType)value;

                    // OLED Speed and Distance are the only members given units here, so
                    // Acceleration and the time values show none.
                    switch ((string)parameter)
                    {
                        case "Speed":
                            switch (source)
                            {
                                case OledParameterSourceType.Speed:                                
                                    return Visibility.Visible;
                                default:
                                    return Visibility.Collapsed;
                            }
                        case "Distance":
                            if (source == OledParameterSourceType.Distance)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                return Visibility.Collapsed;
                            }

                        default:
                            return Visibility.Collapsed;
                    }
                }
            }

            // Reached when the parameter check fails, when the value matches no known type, or
            // when a static target is asked for a unit other than Distance.
            return Visibility.Collapsed;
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
