/*
 * Decides whether one options panel of a user text element is shown, for use as a WPF
 * multi-binding converter. Convert reads the element's parameter source from values[0]. For most
 * sources it also reads a sub-parameter from values[1], or a performance test display type from
 * values[2], and uses it to pick the one panel name that fits. It returns Visible only when the
 * converter parameter equals that name. Called with the same values and different panel names, it
 * makes at most one of those names visible. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Racelogic.Core;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>This class is used to work out the visibility of the user text controls</summary>
    public class TextFormatVisibilityConverter : IMultiValueConverter
    {
        /// <summary>Determines the visibility of a text element.</summary>
        /// <param name="values">First item, parameter source, second item GPS parameters source, third item performance test type.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">The control options</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The visibility of the element.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed is the default result, so an unmatched source, a missing or wrongly typed
            // sub-parameter, or a panel name that was not chosen all hide the element.
            Visibility visibility = Visibility.Collapsed;

            // Values contains the parameter source the GPS parameter but these can be unset
            // Other values might also be unset
            if (values.Length == 3 && parameter is string && ! string.IsNullOrEmpty((string)parameter) && values[0] is ParameterSourceType)
            {
                // The guard above needs exactly three values, a non-empty string parameter and a
                // ParameterSourceType in values[0]. Anything else, such as
                // DependencyProperty.UnsetValue while the bindings resolve, skips to the return
                // and yields Collapsed.
                string controlName = (string)parameter;
                // The source decides which value is read next and what type it is expected to
                // have; values[2] is read only for performance tests.
                ParameterSourceType parameterSource = (ParameterSourceType)values[0];

                // values[1] holds a different kind of value for each source: a
                // GpsParameterSourceType, SystemInformationParameterSourceType,
                // LapTimingParameterSourceType, StaticInformationParameterSourceType or
                // OledParameterSourceType, or a display string for geofencing.
                switch (parameterSource)
                {
                    // For GPS the sub-parameter chooses among IntegerOptions, DecimalOptions,
                    // SignedDecimalOptions, TimeOptions and LatLongOptions.
                    case ParameterSourceType.GPS:
                        if (values[1] != null && (values[1] is GpsParameterSourceType))
                        {
                            GpsParameterSourceType gpsParameter = (GpsParameterSourceType)values[1];

                            // A GPS sub-parameter that none of the cases below lists sets nothing,
                            // so every panel stays collapsed for it.
                            switch (gpsParameter)
                            {
                                case GpsParameterSourceType.Data:
                                case GpsParameterSourceType.Time:                                
                                case GpsParameterSourceType.Sats:
                                case GpsParameterSourceType.GpsBearing:
                                case GpsParameterSourceType.Age:
                                case GpsParameterSourceType.GpsMode:
                                case GpsParameterSourceType.PTimeToFirstFix:
                                case GpsParameterSourceType.SolutionType:
                                    // Example: values {GPS, Sats, any} with parameter
                                    // "IntegerOptions" return Visible, and the same values with
                                    // "DecimalOptions" return Collapsed.
                                    visibility = (controlName == "IntegerOptions") ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case GpsParameterSourceType.Speed:
                                case GpsParameterSourceType.BearingRate:
                                    // Speed and BearingRate are the only GPS values given the
                                    // unsigned DecimalOptions panel.
                                    visibility = controlName == "DecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case GpsParameterSourceType.Pitch:
                                case GpsParameterSourceType.Height:
                                case GpsParameterSourceType.LateralAcc:
                                case GpsParameterSourceType.LongitudinalAcc:
                                case GpsParameterSourceType.Verticalacc:
                                case GpsParameterSourceType.CommandedSpeed:
                                case GpsParameterSourceType.Distance:
                                case GpsParameterSourceType.PositionX:
                                case GpsParameterSourceType.PositionY:
                                    // These nine GPS values share SignedDecimalOptions, the same
                                    // panel that the plain sources further down always use.
                                    visibility = controlName == "SignedDecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case GpsParameterSourceType.GpsStatus:
                                case GpsParameterSourceType.GpsTime:
                                case GpsParameterSourceType.GpsTimeofDay:
                                case GpsParameterSourceType.UtcTime:
                                    visibility = controlName == "TimeOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                // Latitude and Longitude are the only values anywhere in this
                                // converter that select LatLongOptions.
                                case GpsParameterSourceType.Longitude:
                                case GpsParameterSourceType.Latitude:
                                    visibility = controlName == "LatLongOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                            }
                        }
                        //else left collapsed

                        break;
                    // Performance tests ignore values[1] and take their display type from
                    // values[2]. This is the only case that reads the third value.
                    case ParameterSourceType.PerformanceTest:
                        // The type check leaves the element collapsed while values[2] does not yet
                        // hold a PerformanceTestDisplayType.
                        if (values[2] is PerformanceTestDisplayType && (PerformanceTestDisplayType)values[2] == PerformanceTestDisplayType.HHMMSS)
                        {
                            // HHMMSS selects SignedDecimalOptions, and every other display type
                            // selects DecimalOptions. Example: values {PerformanceTest, any,
                            // HHMMSS} show only the "SignedDecimalOptions" panel.
                            visibility = controlName == "SignedDecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                        }
                        else if (values[2] is PerformanceTestDisplayType)
                        {
                            visibility = controlName == "DecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                        }

                        break;
                    // These sources need no sub-parameter. Neither values[1] nor values[2] is
                    // read, and SignedDecimalOptions is the only panel shown.
                    case ParameterSourceType.SampleCounter:
                    case ParameterSourceType.Speed:
                    case ParameterSourceType.Distance:
                    case ParameterSourceType.Time:                    
                    case ParameterSourceType.Date:
                    case ParameterSourceType.Analogue:
                        {
                            visibility = controlName == "SignedDecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                        }

                        break;
                    case ParameterSourceType.SystemInformation:
                        // The type check keeps a value of another type from being cast.
                        if (values[1] != null && (values[1] is SystemInformationParameterSourceType))
                        {
                            // A SystemInformationParameterSourceType value outside the cases below
                            // matches nothing and leaves every panel collapsed.
                            switch ((SystemInformationParameterSourceType)values[1])
                            {
                                case SystemInformationParameterSourceType.SCU:
                                    // SCU is the only system information value that uses
                                    // DecimalOptions.
                                    visibility = controlName == "DecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case SystemInformationParameterSourceType.Status:
                                case SystemInformationParameterSourceType.Evo:
                                    visibility = controlName == "IntegerOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case SystemInformationParameterSourceType.BatteryVoltage:
                                case SystemInformationParameterSourceType.WifiState:
                                    // BatteryVoltage and WifiState select AlignOptions, not a
                                    // numeric panel.
                                    visibility = controlName == "AlignOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                            }
                        }

                        break;
                    case ParameterSourceType.LapTiming:
                        if (values[1] != null && (values[1] is LapTimingParameterSourceType))
                        {
                            // The same checked cast as SystemInformation. The sub-parameter is
                            // already a LapTimingParameterSourceType.
                            switch ((LapTimingParameterSourceType)values[1])
                            {
                                case LapTimingParameterSourceType.Rate:
                                case LapTimingParameterSourceType.Counter:
                                case LapTimingParameterSourceType.Lap:
                                case LapTimingParameterSourceType.Sector:
                                case LapTimingParameterSourceType.Session:
                                    // Rate and the lap, sector and session counters all use
                                    // IntegerOptions.
                                    visibility = controlName == "IntegerOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case LapTimingParameterSourceType.CurrentLapTime:
                                case LapTimingParameterSourceType.PreviousLapTime:
                                case LapTimingParameterSourceType.AllPreviousLapTime:
                                case LapTimingParameterSourceType.LastValidLapTime:                                    
                                case LapTimingParameterSourceType.BestLapTime:
                                case LapTimingParameterSourceType.BestNSectors:
                                case LapTimingParameterSourceType.NSectorTime:
                                case LapTimingParameterSourceType.CurrentSectorTime:
                                case LapTimingParameterSourceType.PreviousSectorTime:                                
                                case LapTimingParameterSourceType.DeltaTimeSpeed:
                                case LapTimingParameterSourceType.DeltaTimeDistance:
                                    // Every lap, sector and delta time, whether current, previous
                                    // or best, shares TimeOptions.
                                    visibility = controlName == "TimeOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case LapTimingParameterSourceType.BestLapNo:
                                case LapTimingParameterSourceType.FastestSpeed:
                                case LapTimingParameterSourceType.SlowestSpeed:
                                case LapTimingParameterSourceType.AverageSpeed:                                    
                                    // BestLapNo is grouped with the speed values under
                                    // AlignOptions, not with the counters under IntegerOptions.
                                    visibility = controlName == "AlignOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case LapTimingParameterSourceType.CurrentLapDistance:
                                case LapTimingParameterSourceType.CurrentSectorTotal:
                                    // CurrentLapDistance and CurrentSectorTotal are the only lap
                                    // timing values that select DecimalOptions.
                                    visibility = controlName == "DecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;                                
                            }
                        }
                        //else left collapsed

                        break;
                    case ParameterSourceType.GeoFencing:
                        // Geofencing passes a display string instead of an enum, so it is matched
                        // by comparing that string with the localised strings of
                        // GeoFencingSourceType members. A null, empty or non-string value leaves
                        // everything collapsed.
                        string geoFencing = values[1] as string;

                        if (! string.IsNullOrEmpty(geoFencing))
                        {
                            // The State entry is compared as a whole string, with no prefix
                            // handling.
                            if (geoFencing.Equals(GeoFencingSourceType.State.LocalisedString()))
                            {
                                visibility = string.Equals(controlName, "IntegerOptions") ? Visibility.Visible : Visibility.Collapsed;
                            }
                            else
                            {
                                // Other entries are normalised by replacing everything before the
                                // first ':' with "{0}", so text with a varying prefix can be
                                // compared with a localised format string. Example: "Zone 2:
                                // Speed" becomes "{0}: Speed", which matches a member whose
                                // LocalisedString() is exactly "{0}: Speed".
                                geoFencing = "{0}" + geoFencing.Substring(geoFencing.IndexOf(':'));

                                // Every enum member whose localised string equals the normalised
                                // text is visited. If both a Distance and a Speed match occur, the
                                // one visited later decides. Matching any other member, or none,
                                // leaves the result collapsed.
                                foreach (GeoFencingSourceType geoFence in Enum.GetValues(typeof(GeoFencingSourceType)).Cast<GeoFencingSourceType>().Where(g => geoFencing.Equals(g.LocalisedString())))
                                {
                                    switch (geoFence)
                                    {
                                        case GeoFencingSourceType.Distance:
                                            visibility = controlName == "AlignOptions" ? Visibility.Visible : Visibility.Collapsed;
                                            break;
                                        case GeoFencingSourceType.Speed:
                                            visibility = controlName == "IntegerOptions" ? Visibility.Visible : Visibility.Collapsed;
                                            break;
                                    }
                                }
                            }
                        }

                        break;
                    // OBD2 always selects IntegerOptions, whatever values[1] holds.
                    case ParameterSourceType.OBD2:
                        visibility = controlName == "IntegerOptions" ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    // For log files values[1] is read as a StaticInformationParameterSourceType.
                    // Only the file name and description select a panel, AlignOptions, and other
                    // values stay collapsed.
                    case ParameterSourceType.LogFile:
                        if (values[1] != null)
                        {
                            switch ((StaticInformationParameterSourceType)values[1])
                            {
                                case StaticInformationParameterSourceType.LogFileName:
                                case StaticInformationParameterSourceType.LogFileDescription:
                                    visibility = controlName == "AlignOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                            }
                        }

                        break;
                    // For OLED, the time values use TimeOptions, Acceleration and Speed use
                    // SignedDecimalOptions, and Distance uses DecimalOptions. Any other OLED value
                    // stays collapsed.
                    case ParameterSourceType.OLED:
                        if (values[1] != null)
                        {
                            switch ((OledParameterSourceType)values[1])
                            {
                                case OledParameterSourceType.Time:
                                case OledParameterSourceType.GpsTimeOfDay:
                                    visibility = controlName == "TimeOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case OledParameterSourceType.Acceleration:
                                    visibility = controlName == "SignedDecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case OledParameterSourceType.Speed:                                
                                    visibility = controlName == "SignedDecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                case OledParameterSourceType.Distance:                                
                                    visibility = controlName == "DecimalOptions" ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                            }
                        }

                        break;
                }
            }

            // The result is a boxed Visibility, not a bool, so it can be bound directly to a
            // Visibility property without a further converter.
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
