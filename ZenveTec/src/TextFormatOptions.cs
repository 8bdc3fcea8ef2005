/*
 * Keeps the number, time, date and position formatting options for one text element. Several of
 * these options hold a separate value per parameter source type, chosen by the current
 * ParameterSource of the element's parameter. Each setter writes both the instance field and a
 * matching static default. Because the instance fields are initialised from those statics, a newly
 * created instance starts with the last value chosen on any instance in the process. When the
 * parameter's source or parameter changes, the constructor's handler re-announces the
 * source-dependent properties with the element's has-changed events suppressed. HasChanged
 * combines this object's flag with the parameter's own flag, and ClearHasChanged resets both.
 */
using System;

using Racelogic.Utilities.Win;

using ZenveTec.Settings;
using static ZenveTec.Settings.FileRoutines;

namespace ZenveTec
{
    /// <summary>
    /// Encapsulates the format options available for a given <see cref="TextElement"/>
    /// </summary>
    public class TextFormatOptions : BasePropertyChanged, ITextFormatOptions
    {
        /// <summary>
        /// Local edit flag only; the HasChanged property also reports the parameter's flag.
        /// </summary>
        private bool hasChanged;
        /// <summary>
        /// Each field below that uses a Default value reads the current static at construction.
        /// Existing instances are not affected when a static changes later.
        /// </summary>
        private bool alwaysSigned = DefaultAlwaysSigned;
        private bool canAlwaysSigned = DefaultCanAlwaysSigned;
        /// <summary>
        /// Shared by the Can and CanBus2 sources, which read and write the same CAN fields.
        /// </summary>
        private int canDecimalPlaces = DefaultCanDecimalPlaces;
        private int canIntegerPlaces = DefaultCanIntegerPlaces;
        private int hdLiteDecimalPlaces = DefaultHdLiteDecimalPlaces;
        private int hdLiteIntegerPlaces = DefaultHdLiteIntegerPlaces;
        private bool hdLiteAlwaysSigned = DefaultHdLiteAlwaysSigned;
        private DateFormatType dateFormat = DefaultDateFormat;
        private int decimalPlaces = DefaultDecimalPlaces;
        /// <summary>
        /// Unlike the other options, this one has no static default and always starts true. Its
        /// setter does not carry the value over to later instances.
        /// </summary>
        private bool displayInvalidDataAsZero = true;
        private int integerPlaces = DefaultIntegerPlaces;
        /// <summary>
        /// Kept apart from integerPlaces, so lap timing values default to 3 integer places while
        /// the general case defaults to 1.
        /// </summary>
        private int lapTimingIntegerPlaces = DefaultLapTimingIntegerPlaces;
        private TimeFormatType lapTimingTimeFormat = DefaultLapTimingTimeFormat;
        private LatLongFormatType latLongFormat = DefaultLatLongFormat;
        private bool mathsChannelAlwaysSigned = DefaultMathsChannelAlwaysSigned;
        private int mathsChannelDecimalPlaces = DefaultMathsChannelDecimalPlaces;
        private int mathsChannelIntegerPlaces = DefaultMathsChannelIntegerPlaces;
        private PadCharacterType padCharacter = DefaultPadCharacter;
        private bool performanceTestAlwaysSigned = DefaultPerformanceTestAlwaysSigned;
        private int systemInfoDecimalPlaces = DefaultSystemInfoDecimalPlaces;
        /// <summary>
        /// Used only when the system information parameter is FreeSpacePercent.
        /// </summary>
        private int systemInfoIntegerPlaces = DefaultSystemInfoIntegerPlaces;
        /// <summary>
        /// Used for every system information parameter other than FreeSpacePercent.
        /// </summary>
        private int systemInfoKbIntegerPlaces = DefaultSystemInfoKbIntegerPlaces;
        private TextAlignmentType textAlignment = DefaultTextAlignment;
        private TimeFormatType timeFormat = DefaultTimeFormat;

        /// <summary>
        /// Reads textElement.Parameter before any check, so a null textElement fails with
        /// NullReferenceException rather than the ArgumentNullException below.
        /// </summary>
        internal TextFormatOptions(TextElement textElement)
        {
            if (textElement.Parameter is null)
            {
                throw new ArgumentNullException("parameter");
            }

            // Set once here and never replaced. Every source-dependent getter and setter switches
            // on its ParameterSource.
            Parameter = textElement.Parameter;

            // The handler captures both this instance and textElement, and stays attached to the
            // parameter for as long as the parameter raises events.
            Parameter.PropertyChanged += (s, e) =>
            {
                // Only a change of source or of the chosen parameter can alter which per-source
                // field the getters return. Other property changes are ignored.
                if (string.Equals(e.PropertyName, nameof(ParameterProperties.ParameterSource)) ||
                    string.Equals(e.PropertyName, nameof(ParameterProperties.Parameter)))
                {
                    // Supress IHasChanged Events whilst setting the static format options    
                    bool isSuppressed = Element.SetSupressIHasChanged(textElement);
                    // These four are exactly the properties whose getters switch on
                    // ParameterSource. The remaining options are the same for every source and
                    // need no refresh.
                    RaisePropertyChanged(nameof(AlwaysSigned));
                    RaisePropertyChanged(nameof(IntegerPlaces));
                    RaisePropertyChanged(nameof(DecimalPlaces));
                    RaisePropertyChanged(nameof(TimeFormat));

                    // Enable IHasChanged Events again, if we suppressed it on this set
                    if (isSuppressed)
                    {
                        Element.ClearSupressIHasChanged(textElement);
                    }
                }
            };
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter should always display its sign char ('+' or '-')
        /// </summary>
        public bool AlwaysSigned
        {
            get
            {
                // For example, with source CanBus2 the getter returns canAlwaysSigned (default
                // true). With Gnss it falls to alwaysSigned (default false).
                switch (Parameter.ParameterSource)
                {
                    case ParameterSourceType.Can:
                    case ParameterSourceType.CanBus2:
                        return canAlwaysSigned;
                    case ParameterSourceType.MathsChannel:
                        return mathsChannelAlwaysSigned;
                    case ParameterSourceType.PerformanceTest:
                        return performanceTestAlwaysSigned;
                    case ParameterSourceType.HdLite:
                        return hdLiteAlwaysSigned;
                    default:
                        return alwaysSigned;
                }
            }

            set
            {
                // Compares against the getter, so the check uses the value stored for the current
                // source rather than any single field.
                if (value != AlwaysSigned)
                {
                    switch (Parameter.ParameterSource)
                    {
                        case ParameterSourceType.Can:
                        case ParameterSourceType.CanBus2:
                            canAlwaysSigned = value;
                            // Updating the static makes this choice the starting value for
                            // TextFormatOptions instances created afterwards.
                            DefaultCanAlwaysSigned = value;
                            break;
                        case ParameterSourceType.MathsChannel:
                            mathsChannelAlwaysSigned = value;
                            DefaultMathsChannelAlwaysSigned = value;
                            break;
                        case ParameterSourceType.PerformanceTest:
                            performanceTestAlwaysSigned = value;
                            DefaultPerformanceTestAlwaysSigned = value;
                            break;
                        case ParameterSourceType.HdLite:
                            hdLiteAlwaysSigned = value;
                            DefaultHdLiteAlwaysSigned = value;
                            break;
                        default:
                            alwaysSigned = value;
                            DefaultAlwaysSigned = value;
                            break;
                    }

                    RaisePropertyChanged(nameof(AlwaysSigned));
                    // Set after the notification, so the edit flag is raised only when a stored
                    // value actually changed.
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the arrangement of day, month and year in date information.
        /// </summary>
        public DateFormatType DateFormat
        {
            get
            {
                return dateFormat;
            }

            set
            {
                // Date format is one value shared by all sources, so it has no per-source switch.
                if (value != dateFormat)
                {
                    dateFormat = value;
                    DefaultDateFormat = value;
                    RaisePropertyChanged(nameof(DateFormat));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of decimal place to display after the decimal point
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                // Unlike IntegerPlaces, there is no LapTiming case here, so lap timing values use
                // the general decimalPlaces. For example, HdLite defaults to 5 decimal places
                // against the general 2.
                switch (Parameter.ParameterSource)
                {
                    case ParameterSourceType.Can:
                    case ParameterSourceType.CanBus2:
                        return canDecimalPlaces;
                    case ParameterSourceType.HdLite:
                        return hdLiteDecimalPlaces;
                    case ParameterSourceType.MathsChannel:
                        return mathsChannelDecimalPlaces;
                    case ParameterSourceType.SystemInformation:
                        return systemInfoDecimalPlaces;
                    default:
                        return decimalPlaces;
                }
            }

            set
            {
                // Compares against the getter's per-source value. Setting 5 on a MathsChannel
                // element that already has 5 does nothing.
                if (value != DecimalPlaces)
                {
                    switch (Parameter.ParameterSource)
                    {
                        case ParameterSourceType.Can:
                        case ParameterSourceType.CanBus2:
                            canDecimalPlaces = value;
                            DefaultCanDecimalPlaces = value;
                            break;
                        case ParameterSourceType.HdLite:
                            hdLiteDecimalPlaces = value;
                            DefaultHdLiteDecimalPlaces = value;
                            break;
                        case ParameterSourceType.MathsChannel:
                            mathsChannelDecimalPlaces = value;
                            DefaultMathsChannelDecimalPlaces = value;
                            break;
                        case ParameterSourceType.SystemInformation:
                            systemInfoDecimalPlaces = value;
                            DefaultSystemInfoDecimalPlaces = value;
                            break;
                        default:
                            decimalPlaces = value;
                            DefaultDecimalPlaces = value;
                            break;
                    }

                    RaisePropertyChanged(nameof(DecimalPlaces));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether invalid data should be displayed as zero
        /// </summary>
        public bool DisplayInvalidDataAsZero
        {
            get
            {
                return displayInvalidDataAsZero;
            }

            set
            {
                if (value != displayInvalidDataAsZero)
                {
                    displayInvalidDataAsZero = value;
                    RaisePropertyChanged(nameof(DisplayInvalidDataAsZero));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum number of integer places to pad to the left of the 
        /// decimal point
        /// </summary>
        public int IntegerPlaces
        {
            get
            {
                // The source cases here differ from DecimalPlaces: LapTiming has its own width,
                // and SystemInformation splits further on the chosen parameter.
                switch (Parameter.ParameterSource)
                {
                    case ParameterSourceType.Can:
                    case ParameterSourceType.CanBus2:
                        return canIntegerPlaces;
                    case ParameterSourceType.HdLite:
                        return hdLiteIntegerPlaces;
                    case ParameterSourceType.LapTiming:
                        return lapTimingIntegerPlaces;
                    case ParameterSourceType.MathsChannel:
                        return mathsChannelIntegerPlaces;
                    case ParameterSourceType.SystemInformation:
                        // A null Parameter gives 0 here, and the setter below then stores nothing.
                        if (Parameter.Parameter is not null)
                        {
                            // FreeSpacePercent uses its own width (default 3) and every other system value
                            // uses the Kb width (default 7).
                            return (SystemInformationParameterSourceType)Parameter.Parameter == SystemInformationParameterSourceType.FreeSpacePercent ?         
                                systemInfoIntegerPlaces : 
                                systemInfoKbIntegerPlaces;
                        }
                        else
                        {
                            return 0;
                        }
                    default:
                        return integerPlaces;
                }
            }

            set
            {
                // With a SystemInformation source and a null parameter, the getter reports 0, so
                // any non-zero value passes this check.
                if (value != IntegerPlaces)
                {
                    switch (Parameter.ParameterSource)
                    {
                        case ParameterSourceType.Can:
                        case ParameterSourceType.CanBus2:
                            canIntegerPlaces = value;
                            DefaultCanIntegerPlaces = value;
                            break;
                        case ParameterSourceType.HdLite:
                            hdLiteIntegerPlaces = value;
                            DefaultHdLiteIntegerPlaces = value;
                            break;
                        case ParameterSourceType.LapTiming:
                            lapTimingIntegerPlaces = value;
                            DefaultLapTimingIntegerPlaces = value;
                            break;
                        case ParameterSourceType.MathsChannel:
                            mathsChannelIntegerPlaces = value;
                            DefaultMathsChannelIntegerPlaces = value;
                            break;
                        case ParameterSourceType.SystemInformation:
                            // Only the store is skipped. The notification and HasChanged below
                            // still run after the break.
                            if (Parameter.Parameter is null)
                            {
                                break;
                            }

                            // Unboxes the parameter object to
                            // SystemInformationParameterSourceType, so the parameter must hold
                            // that enum type when the source is SystemInformation.
                            if ((SystemInformationParameterSourceType)Parameter.Parameter == SystemInformationParameterSourceType.FreeSpacePercent)
                            {
                                systemInfoIntegerPlaces = value;                             
                                DefaultSystemInfoIntegerPlaces = value;
                            }
                            else
                            {
                                systemInfoKbIntegerPlaces = value;
                                DefaultSystemInfoKbIntegerPlaces = value;
                            }
                            break;
                        default:
                            integerPlaces = value;
                            DefaultIntegerPlaces = value;
                            break;
                    }

                    // Raised once for whichever per-source field was written.
                    RaisePropertyChanged(nameof(IntegerPlaces));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how longitude and latitude should be formatted for display
        /// </summary>
        public LatLongFormatType LatLongFormat
        {
            get
            {
                return latLongFormat;
            }

            set
            {
                if (value != latLongFormat)
                {
                    // Shared across all sources; it updates the static default for later instances
                    // as well.
                    latLongFormat = value;
                    DefaultLatLongFormat = value;
                    RaisePropertyChanged(nameof(LatLongFormat));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating which character should be used to pad the text to the specified length
        /// </summary>
        public PadCharacterType PadCharacter
        {
            get
            {
                return padCharacter;
            }

            set
            {
                if (value != padCharacter)
                {
                    // One pad character for all sources; it also becomes the starting value for
                    // new instances.
                    padCharacter = value;
                    DefaultPadCharacter = value;
                    RaisePropertyChanged(nameof(PadCharacter));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating which part of the static text block to align the dynamic text with
        /// </summary>
        public TextAlignmentType TextAlignment
        {
            get
            {
                return textAlignment;
            }

            set
            {
                if (value != textAlignment)
                {
                    // Not source-dependent, so it is not re-announced when the parameter's source
                    // changes.
                    textAlignment = value;
                    DefaultTextAlignment = value;
                    RaisePropertyChanged(nameof(TextAlignment));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the time format to be used for time parameters
        /// </summary>
        public TimeFormatType TimeFormat
        {
            get
            {
                // With a LapTiming source this returns lapTimingTimeFormat (default
                // MinutesSeconds). Every other source uses timeFormat (default
                // HoursMinutesSeconds).
                return Parameter.ParameterSource == ParameterSourceType.LapTiming ? lapTimingTimeFormat : timeFormat;
            }

            set
            {
                // Compares with the getter, so only the format for the current source family is
                // checked and then written.
                if (value != TimeFormat)
                {
                    if (Parameter.ParameterSource == ParameterSourceType.LapTiming)
                    {
                        lapTimingTimeFormat = value;
                        DefaultLapTimingTimeFormat = value;
                    }
                    else
                    {
                        timeFormat = value;
                        DefaultTimeFormat = value;
                    }

                    RaisePropertyChanged(nameof(TimeFormat));
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the format options or their underlying database object
        /// has changed
        /// </summary>
        internal bool HasChanged
        {
            get
            {
                // Reports true when either this object or its parameter has been edited since the
                // last ClearHasChanged.
                return hasChanged || Parameter.HasChanged;
            }

            // The private setter touches only the local flag. HasChanged can still read true
            // afterwards because of the parameter's flag.
            private set
            {
                hasChanged = value;
            }
        }

        /// <summary>
        /// Private and assigned only by the constructor, which has already rejected a null
        /// parameter.
        /// </summary>
        private ParameterProperties Parameter { get; set; }

        /// <summary>
        /// Resets the HasChanged property effectively marking the objects as synchronised
        /// with the database file
        /// </summary>
        internal void ClearHasChanged()
        {
            // Both flags must be cleared; clearing only the local one would leave HasChanged true
            // through the parameter.
            HasChanged = false;
            Parameter.ClearHasChanged();
        }

        /// <summary>
        /// Sets the format options based on an old style format string
        /// </summary>
        /// <param name="formatString">The format string to parse</param>
        /// <param name="formatFunction">The format function to parse</param>
        /// <param name="align">The alignment to make use of</param>
        /// <param name="flags">The bit mask of format options to parse</param>
        internal void SetFormatOptions(string formatString, string formatFunction, TextAlignmentType align, int flags)
        {
            // The parsing is done by Load.SetTextFormatOptions from the statically imported
            // FileRoutines. This method only forwards its arguments together with this instance.
            Load.SetTextFormatOptions(this, formatString, formatFunction, align, flags);
        }

        /// <summary>
        /// These statics are shared by every instance in the process and are rewritten by the
        /// setters. They act as the last-used value rather than fixed constants.
        /// </summary>
        private static bool DefaultAlwaysSigned = false;
        private static bool DefaultCanAlwaysSigned = true;
        private static int DefaultCanDecimalPlaces = 2;
        private static int DefaultCanIntegerPlaces = 1;
        private static bool DefaultHdLiteAlwaysSigned = true;
        private static int DefaultHdLiteDecimalPlaces = 5;
        private static int DefaultHdLiteIntegerPlaces = 3;
        private static DateFormatType DefaultDateFormat = DateFormatType.DayMonthYear;
        private static int DefaultDecimalPlaces = 2;
        private static int DefaultIntegerPlaces = 1;
        /// <summary>
        /// Starting integer places for lap timing values, separate from the general
        /// DefaultIntegerPlaces of 1.
        /// </summary>
        private static int DefaultLapTimingIntegerPlaces = 3;
        private static LatLongFormatType DefaultLatLongFormat = LatLongFormatType.DegMinSec;
        private static bool DefaultMathsChannelAlwaysSigned = true;
        private static int DefaultMathsChannelDecimalPlaces = 5;
        private static int DefaultMathsChannelIntegerPlaces = 3;
        private static PadCharacterType DefaultPadCharacter = PadCharacterType.Space;
        private static bool DefaultPerformanceTestAlwaysSigned = true;
        private static int DefaultSystemInfoDecimalPlaces = 2;
        private static int DefaultSystemInfoIntegerPlaces = 3;
        /// <summary>
        /// Starting Kb width of 7 for system information values other than FreeSpacePercent, which
        /// starts at 3.
        /// </summary>
        private static int DefaultSystemInfoKbIntegerPlaces = 7;
        private static TextAlignmentType DefaultTextAlignment = TextAlignmentType.Right;
        private static TimeFormatType DefaultTimeFormat = TimeFormatType.HoursMinutesSeconds;
        private static TimeFormatType DefaultLapTimingTimeFormat = TimeFormatType.MinutesSeconds;
    }
}
