/*
 * Holds the alternating-display settings for a text element: whether it is enabled, the switch
 * period, the trigger event and the chosen source. Each setter raises a change notification.
 * GetAvailableSources(object) builds AvailableTriggers and AvailableSources from the kind of
 * source it is given. A lap timing value gets the split and lap triggers plus the group of related
 * lap timing values it belongs to. Any other source gets the started, completed and reset triggers
 * and a fixed list of one GNSS value and two performance test values. It then keeps the current
 * Trigger and Source if they appear in the new lists, and otherwise falls back to the first entry.
 * GetParameterSource and GetParameter map the stored Source back to its parameter source type and
 * typed value.
 */
using System.Collections.ObjectModel;

using Racelogic.Utilities.Win;

using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Used for text elements with a <see cref="SubItemCollection"/> that has 
    /// alternating text, allows the trigger event to be selected, also the alternate display
    /// period, in seconds, and whether the sub item should display a <see cref="Parameter"/> item
    /// </summary>
    public class AlternateDisplay : BasePropertyChanged, IAlternateDisplay
    {
        /// <summary>
        /// Starts false; Initialise turns it on when copying settings from another instance.
        /// </summary>
        private bool isEnabled;
        /// <summary>
        /// Holds a boxed enum value. It stays null until it is set through Source or by
        /// GetAvailableSources with a non-null source.
        /// </summary>
        private object source;
        /// <summary>
        /// end_split is the default trigger; it is offered only for lap timing sources, so
        /// GetAvailableSources replaces it for any other source.
        /// </summary>
        private AlternateDisplayTriggerEvent trigger = AlternateDisplayTriggerEvent.end_split;
        /// <summary>
        /// Alternation period in seconds. The setter enforces no range, so zero or negative values
        /// are stored as given.
        /// </summary>
        private double period = 3;

        /// <summary>
        /// Leaves AvailableSources and AvailableTriggers null until GetAvailableSources runs,
        /// either directly or through Initialise.
        /// </summary>
        internal AlternateDisplay()
        {
        }

        /// <summary>
        /// A null source behaves like the parameterless constructor: both lists stay null rather
        /// than empty.
        /// </summary>
        internal AlternateDisplay(object source)
        {
            if (source is not null)
            {
                GetAvailableSources(source);
            }
        }

        public ReadOnlyCollection<object> AvailableSources { get; private set; }

        public ReadOnlyCollection<AlternateDisplayTriggerEvent> AvailableTriggers { get; private set; }

        /// <summary>
        /// The setter does not check the value against AvailableTriggers; only GetAvailableSources
        /// and its first-entry fallback keep the trigger within the list.
        /// </summary>
        public AlternateDisplayTriggerEvent Trigger
        {
            get { return trigger; }
            set
            {
                if (value != trigger)
                {
                    trigger = value; 
                    RaisePropertyChanged(nameof(Trigger));
                }
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value != isEnabled)
                {
                    isEnabled = value; 
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public double Period
        {
            get { return period; }
            set
            {
                if (value != period)
                {
                    period = value; 
                    RaisePropertyChanged(nameof(Period));
                }
            }
        }

        public object Source
        {
            get { return source; }
            set
            {
                // On object operands, != compares references. A newly boxed enum with the same
                // value as the stored one therefore still counts as a change and raises the
                // notification.
                if (value != source)
                {
                    source = value;
                    RaisePropertyChanged(nameof(Source));
                }
            }
        }

        /// <summary>
        /// Gets the list of available display objects for a given <paramref name="source"/>
        /// </summary>
        /// <param name="source">The source for the parameters list</param>
        internal void GetAvailableSources(object source)
        {
            // A null source gives two empty lists and leaves Trigger and Source as they were.
            if (source is not null)
            {
                // A lap timing value narrows the sources to the group that contains it. Every
                // other type of source, whatever its value, gets the same fixed list.
                if (source is LapTimingParameterSourceType)
                {
                    GetAvailableSources((LapTimingParameterSourceType)source);
                }
                else
                {
                    GetAvailableSources();
                }

                // Raised before Trigger can change, so anything bound to both sees the new list
                // ahead of the new selection.
                RaisePropertyChanged(nameof(AvailableTriggers));

                // The list object is new even when the trigger value is unchanged. Re-announcing
                // Trigger lets a bound selector find its item again in the replaced list.
                if (AvailableTriggers.Contains(Trigger))
                {
                    // Already triggers, so refresh
                    RaisePropertyChanged(nameof(Trigger));
                }
                else
                {
                    // For example, the default end_split with a GNSS source is not offered, so
                    // Trigger becomes started.
                    Trigger = AvailableTriggers[0];
                }
            }
            else
            {
                AvailableTriggers = new ReadOnlyCollection<AlternateDisplayTriggerEvent>([]);
                AvailableSources = new ReadOnlyCollection<object>([]);
            }

            // Raised on both branches, including the null case where the list is now empty.
            RaisePropertyChanged(nameof(AvailableSources));

            if (source is not null)
            {
                // Contains compares boxed enums by type and value. CurrentLapTime passed in is
                // kept, while a GNSS value other than Speed is replaced by Speed, the first entry
                // of the fixed list.
                Source = AvailableSources.Contains(source) ? source : AvailableSources[0];
            }
        }

        /// <summary>
        ///  Gets parameter source item based on the current <see cref="Source"/>
        /// </summary>
        /// <exception cref="System.NotImplementedException"></exception>
        internal object GetParameter()
        {
            // Unboxes Source to the enum type that GetParameterSource reports. A Source of any
            // other type, or null, throws NotImplementedException from GetParameterSource before
            // the switch is reached.
            switch (GetParameterSource())
            {
                case ParameterSourceType.LapTiming:
                    return (LapTimingParameterSourceType)Source;
                case ParameterSourceType.Gnss:
                    return (GpsParameterSourceType)Source;
                case ParameterSourceType.PerformanceTestAlternateDisplayType:
                    return (PerformanceTestDisplayType)Source;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Gets the associated <see cref="ParameterSourceType"/> for the current <see cref="Source"/>
        /// </summary>
        /// <exception cref="System.NotImplementedException"></exception>
        internal ParameterSourceType GetParameterSource()
        {
            // The type tests run in order. A null Source matches none of them and falls through to
            // the exception.
            if (Source is LapTimingParameterSourceType)
            {
                return ParameterSourceType.LapTiming;
            }

            if (Source is GpsParameterSourceType)
            {
                return ParameterSourceType.Gnss;
            }

            if (Source is PerformanceTestDisplayType)
            {
                return ParameterSourceType.PerformanceTestAlternateDisplayType;
            }

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Copies Period first, then rebuilds both lists from the other instance's Source, which
        /// also sets Source. Trigger is copied last so that the first-entry fallback inside
        /// GetAvailableSources is overridden. The copied trigger is not checked against the rebuilt
        /// list.
        /// </summary>
        internal void Initialise(AlternateDisplay alternateDisplay)
        {
            // Don't retrieve the IsEnabled state, as if PRO can only be disabled to prevent confusion
            IsEnabled = true;

            Period = alternateDisplay.Period;
            GetAvailableSources(alternateDisplay.Source);
            Trigger = alternateDisplay.Trigger;
        }

        /// <summary>
        /// Both lap timing groups share the same two triggers, end_split and end_lap.
        /// </summary>
        private void GetAvailableSources(LapTimingParameterSourceType source)
        {
            AvailableTriggers = new ReadOnlyCollection<AlternateDisplayTriggerEvent>(
            [
                AlternateDisplayTriggerEvent.end_split,
                AlternateDisplayTriggerEvent.end_lap
            ]);

            // Each case group offers only the values of the group containing the source, so the
            // user can swap within a group but not across groups. A value outside these four
            // groups leaves AvailableSources as it was before the call.
            switch (source)
            {
                case LapTimingParameterSourceType.CurrentLap:
                case LapTimingParameterSourceType.CurrentLapDistance:
                case LapTimingParameterSourceType.CurrentLapTime:
                case LapTimingParameterSourceType.LastLapTime:
                case LapTimingParameterSourceType.CompletedLaps:
                case LapTimingParameterSourceType.BestLapTime:
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.CurrentLap,
                        LapTimingParameterSourceType.CurrentLapDistance,
                        LapTimingParameterSourceType.CurrentLapTime,
                        LapTimingParameterSourceType.LastLapTime,
                        LapTimingParameterSourceType.CompletedLaps,
                        LapTimingParameterSourceType.BestLapTime
                    ]);
                    break;

                case LapTimingParameterSourceType.CurrentSplit:
                case LapTimingParameterSourceType.CurrentSplitDistance:
                case LapTimingParameterSourceType.CurrentSplitTime:
                case LapTimingParameterSourceType.CurrentSplitLastSplitTime:
                case LapTimingParameterSourceType.CurrentSplitBestSplitTime:
                case LapTimingParameterSourceType.LastSplitLastSplitTime:
                case LapTimingParameterSourceType.LastSplitBestSplitTime:
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.CurrentSplit,
                        LapTimingParameterSourceType.CurrentSplitDistance,
                        LapTimingParameterSourceType.CurrentSplitTime,
                        LapTimingParameterSourceType.CurrentSplitLastSplitTime,
                        LapTimingParameterSourceType.CurrentSplitBestSplitTime,
                        LapTimingParameterSourceType.LastSplitLastSplitTime,
                        LapTimingParameterSourceType.LastSplitBestSplitTime
                    ]);
                    break;

                case LapTimingParameterSourceType.LastSplitAverageSpeed:
                case LapTimingParameterSourceType.LastSplitMinimumSpeed:
                case LapTimingParameterSourceType.LastSplitMaximumSpeed:
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.LastSplitAverageSpeed,
                        LapTimingParameterSourceType.LastSplitMinimumSpeed,
                        LapTimingParameterSourceType.LastSplitMaximumSpeed
                    ]);

                    break;

                case LapTimingParameterSourceType.BestLap:
                case LapTimingParameterSourceType.BestLapMediaReset:
                case LapTimingParameterSourceType.BestLapTimeMediaReset:
                case LapTimingParameterSourceType.CurrentLapMediaReset:
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.BestLap,
                        LapTimingParameterSourceType.BestLapMediaReset,
                        LapTimingParameterSourceType.BestLapTimeMediaReset,
                        LapTimingParameterSourceType.CurrentLapMediaReset
                    ]);
                    break;
            }
        }

        /// <summary>
        /// The list mixes GpsParameterSourceType and PerformanceTestDisplayType values, which is
        /// why AvailableSources holds object rather than a single enum type.
        /// </summary>
        private void GetAvailableSources()
        {
            AvailableTriggers = new ReadOnlyCollection<AlternateDisplayTriggerEvent>(
            [
                AlternateDisplayTriggerEvent.started,
                AlternateDisplayTriggerEvent.completed,
                AlternateDisplayTriggerEvent.reset
            ]);

            AvailableSources = new ReadOnlyCollection<object>(
            [
                GpsParameterSourceType.Speed,
                PerformanceTestDisplayType.VelocityMax,
                PerformanceTestDisplayType.VelocityEnd
            ]);
        }
    }
}
