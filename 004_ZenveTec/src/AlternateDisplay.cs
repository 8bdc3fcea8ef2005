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
        private bool isEnabled;
        private object source;
        /// <summary>
        /// Time is the default trigger; it is offered only for lap timing sources, so
        /// GetAvailableSources replaces it for any other source.
        /// </summary>
        private AlternateDisplayTriggerEvent trigger = AlternateDisplayTriggerEvent.Time;
        private double period = 3;

        /// <summary>
        /// Leaves AvailableSources and AvailableTriggers null until GetAvailableSources is called.
        /// </summary>
        internal AlternateDisplay()
        {
        }

        /// <summary>
        /// A null source skips the lookup, so both lists stay null rather than empty.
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
            if (source is not null)
            {
                // Lap timing sources get Time and Frequency triggers and a group of related lap
                // values; any other source type gets the fixed Sector, Split and Lap set.
                if (source is LapTimingParameterSourceType)
                {
                    GetAvailableSources((LapTimingParameterSourceType)source);
                }
                else
                {
                    GetAvailableSources();
                }

                // The list is replaced, not edited, so bindings must be told to read it again.
                RaisePropertyChanged(nameof(AvailableTriggers));

                // Keeps the user's trigger when the new list still allows it; otherwise the first
                // allowed trigger is chosen, so the list must never be empty here.
                if (AvailableTriggers.Contains(Trigger))
                {
                    // Already triggers, so refresh
                    RaisePropertyChanged(nameof(Trigger));
                }
                else
                {
                    Trigger = AvailableTriggers[0];
                }
            }
            else
            {
                // With no source both lists are emptied, and Source and Trigger are left
                // unchanged.
                AvailableTriggers = new ReadOnlyCollection<AlternateDisplayTriggerEvent>([]);
                AvailableSources = new ReadOnlyCollection<object>([]);
            }

            RaisePropertyChanged(nameof(AvailableSources));

            if (source is not null)
            {
                // A source outside the new list is swapped for its first entry. A lap timing value
                // that matches no case in the switch leaves AvailableSources as it was before, so
                // this may read a stale list or a null one.
                Source = AvailableSources.Contains(source) ? source : AvailableSources[0];
            }
        }

        /// <summary>
        ///  Gets parameter source item based on the current <see cref="Source"/>
        /// </summary>
        /// <exception cref="System.NotImplementedException"></exception>
        internal object GetParameter()
        {
            // The cast matches the type that GetParameterSource tested, so it only unboxes the
            // enum value it already holds.
            switch (GetParameterSource())
            {
                case ParameterSourceType.LapTiming:
                    return (LapTimingParameterSourceType)Source;
                case ParameterSourceType.GPS:
                    return (GpsParameterSourceType)Source;
                case ParameterSourceType.PerformanceTestDisplay:
                    return (PerformanceTestDisplayType)Source;
                default:
                    // Reached only if GetParameterSource gains a type that this switch does not
                    // handle.
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Gets the associated <see cref="ParameterSourceType"/> for the current <see cref="Source"/>
        /// </summary>
        /// <exception cref="System.NotImplementedException"></exception>
        internal ParameterSourceType GetParameterSource()
        {
            if (Source is LapTimingParameterSourceType)
            {
                return ParameterSourceType.LapTiming;
            }

            if (Source is GpsParameterSourceType)
            {
                return ParameterSourceType.GPS;
            }

            if (Source is PerformanceTestDisplayType)
            {
                return ParameterSourceType.PerformanceTestDisplay;
            }

            // A null Source or one of any other type ends up here, so call this only after Source
            // is set.
            throw new System.NotImplementedException();
        }

        internal void Initialise(AlternateDisplay alternateDisplay)
        {
            // Don't retrieve the IsEnabled state, as if PRO can only be disabled to prevent confusion
            IsEnabled = true;

            // Period is copied first, and Trigger only after GetAvailableSources, because that
            // call may overwrite Trigger with the first allowed value.
            Period = alternateDisplay.Period;
            GetAvailableSources(alternateDisplay.Source);
            // This may set a trigger missing from the new AvailableTriggers list when the copied
            // source belongs to a different group.
            Trigger = alternateDisplay.Trigger;
        }

        private void GetAvailableSources(LapTimingParameterSourceType source)
        {
            AvailableTriggers = new ReadOnlyCollection<AlternateDisplayTriggerEvent>(
            [
                AlternateDisplayTriggerEvent.Time,
                AlternateDisplayTriggerEvent.Frequency
            ]);

            // Each case maps any member of a group to the whole group, so the alternate value can
            // only cycle among related lap values.
            switch (source)
            {
                case LapTimingParameterSourceType.Lap:
                case LapTimingParameterSourceType.LapDelta:
                case LapTimingParameterSourceType.LapDistance:
                case LapTimingParameterSourceType.LapTime:
                case LapTimingParameterSourceType.Position:
                case LapTimingParameterSourceType.TimeOfDay:
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.Lap,
                        LapTimingParameterSourceType.LapDistance,
                        LapTimingParameterSourceType.LapTime,
                        LapTimingParameterSourceType.LapDelta,
                        LapTimingParameterSourceType.Position,
                        LapTimingParameterSourceType.TimeOfDay
                    ]);
                    break;

                case LapTimingParameterSourceType.LapCounter:
                case LapTimingParameterSourceType.LapTimer:
                case LapTimingParameterSourceType.LapTimer1:
                case LapTimingParameterSourceType.LapTimer2:
                case LapTimingParameterSourceType.LapTimer3:
                case LapTimingParameterSourceType.LapTimer4:
                case LapTimingParameterSourceType.LapTimer5:
                case LapTimingParameterSourceType.LapTimer6:
                case LapTimingParameterSourceType.LapTimer7:
                    // LapTimer comes after LapTimer3 in this list, and that order is the order
                    // users see.
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.LapCounter,
                        LapTimingParameterSourceType.LapTimer1,
                        LapTimingParameterSourceType.LapTimer2,
                        LapTimingParameterSourceType.LapTimer3,
                        LapTimingParameterSourceType.LapTimer, 
                        LapTimingParameterSourceType.LapTimer4,
                        LapTimingParameterSourceType.LapTimer5,
                        LapTimingParameterSourceType.LapTimer6,
                        LapTimingParameterSourceType.LapTimer7
                    ]);
                    break;

                case LapTimingParameterSourceType.LapAverageSpeed:
                case LapTimingParameterSourceType.PreviousLapTime:
                case LapTimingParameterSourceType.PreviousLapDistance:
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.LapAverageSpeed,
                        LapTimingParameterSourceType.PreviousLapDistance,
                        LapTimingParameterSourceType.PreviousLapTime
                    ]);

                    break;

                case LapTimingParameterSourceType.TheoreticalBestLapTime:
                case LapTimingParameterSourceType.TheoreticalBestLapToCurrentDistanceTime:
                    AvailableSources = new ReadOnlyCollection<object>(
                    [
                        LapTimingParameterSourceType.TheoreticalBestLapTime,
                        LapTimingParameterSourceType.TheoreticalBestLapToCurrentDistanceTime
                    ]);
                    break;
            }
        }

        /// <summary>
        /// Used for every source that is not lap timing, whatever its type.
        /// </summary>
        private void GetAvailableSources()
        {
            AvailableTriggers = new ReadOnlyCollection<AlternateDisplayTriggerEvent>(
            [
                AlternateDisplayTriggerEvent.Sector, 
                AlternateDisplayTriggerEvent.Split,
                AlternateDisplayTriggerEvent.Lap
            ]);

            AvailableSources = new ReadOnlyCollection<object>(
            [
                GpsParameterSourceType.SystemDateTime,
                PerformanceTestDisplayType.BestSectorSpeed,
                PerformanceTestDisplayType.BestSectorTime
            ]);
        }
    }
}
