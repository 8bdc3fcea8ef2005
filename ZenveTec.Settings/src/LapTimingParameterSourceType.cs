namespace ZenveTec.Settings
{
    using Racelogic.Core;
    using ZenveTec.Settings.Properties;

    /// <summary>
    /// The lap timing parameters
    /// </summary>
    public enum LapTimingParameterSourceType
    {
        // ADD NEW ITEMS AT THE BOTTOM!!!

        /// <summary>
        /// Best Lap
        /// </summary>
        [LocalizableDescription("BestLap", typeof(Hd2Resources))]
        [DisplayType(IsNumericValue = true)]
        BestLap,

        /// <summary>
        /// Best lap using media reset
        /// </summary>
        [LocalizableDescription("BestLapMediaReset", typeof(Hd2Resources))]
        [DisplayType(IsNumericValue = true)]
        BestLapMediaReset,

        /// <summary>
        /// Best Lap Time
        /// </summary>
        [LocalizableDescription("BestLapTime", typeof(Hd2Resources))]
        BestLapTime,

        /// <summary>
        /// Best Lap Time using media reset
        /// </summary>
        [LocalizableDescription("BestLapTimeMediaReset", typeof(Hd2Resources))]
        BestLapTimeMediaReset,

        /// <summary>
        /// Completed Laps
        /// </summary>
        [LocalizableDescription("CompletedLaps", typeof(Hd2Resources))]
        [DisplayType(IsNumericValue = true)]
        CompletedLaps,

        /// <summary>
        /// Current Lap
        /// </summary>
        [LocalizableDescription("CurrentLap", typeof(Hd2Resources))]
        [DisplayType(IsNumericValue = true)]
        CurrentLap,

        /// <summary>
        /// Current lap using media reset
        /// </summary>
        [LocalizableDescription("CurrentLapMediaReset", typeof(Hd2Resources))]
        [DisplayType(IsNumericValue = true)]
        CurrentLapMediaReset,

        /// <summary>
        /// Current Lap Time
        /// </summary>
        [LocalizableDescription("CurrentLapTime", typeof(Hd2Resources))]
        CurrentLapTime,

        /// <summary>
        /// Current Split
        /// </summary>
        [LocalizableDescription("CurrentSplit", typeof(Hd2Resources))]
        [DisplayType(IsNumericValue = true)]
        CurrentSplit,

        /// <summary>
        /// Current Split Time
        /// </summary>
        [LocalizableDescription("CurrentSplitTime", typeof(Hd2Resources))]
        CurrentSplitTime,

        /// <summary>
        /// Last Lap Time
        /// </summary>
        [LocalizableDescription("LastLapTime", typeof(Hd2Resources))]
        LastLapTime,

        /// <summary>
        /// Current Split Last Split Time
        /// </summary>
        [LocalizableDescription("CurrentSplitLastSplitTime", typeof(Hd2Resources))]
        [DisplayType(DoNotDisplay = true)]
        CurrentSplitLastSplitTime,

        /// <summary>
        /// Current Split Best Split Time
        /// </summary>
        [LocalizableDescription("CurrentSplitBestSplitTime", typeof(Hd2Resources))]
        [DisplayType(DoNotDisplay = true)]
        CurrentSplitBestSplitTime,

        /// <summary>
        /// Last Split Last Split Time
        /// </summary>
        [LocalizableDescription("LastSplitLastSplitTime", typeof(Hd2Resources))]
        [DisplayType(DoNotDisplay = true)]
        LastSplitLastSplitTime,

        /// <summary>
        /// Last Split Best Split Time
        /// </summary>
        [LocalizableDescription("LastSplitBestSplitTime", typeof(Hd2Resources))]
        [DisplayType(DoNotDisplay = true)]
        LastSplitBestSplitTime,

        /// <summary>
        /// Last split minimum speed
        /// </summary>
        [LocalizableDescription("LastSplitMinimumSpeed", typeof(Hd2Resources))]
        [DisplayType(DoNotDisplay = true)]
        LastSplitMinimumSpeed,

        /// <summary>
        /// Last split maximum speed
        /// </summary>
        [LocalizableDescription("LastSplitMaximumSpeed", typeof(Hd2Resources))]
        [DisplayType(DoNotDisplay = true)]
        LastSplitMaximumSpeed,

        /// <summary>
        /// Last split average speed
        /// </summary>
        [LocalizableDescription("LastSplitAverageSpeed", typeof(Hd2Resources))]
        [DisplayType(DoNotDisplay = true)]
        LastSplitAverageSpeed,

        /// <summary>
        /// Current Lap Distance
        /// </summary>
        [LocalizableDescription("CurrentLapDistance", typeof(Hd2NotTranslated))]
        [DisplayType(IsNumericValue = true)]
        CurrentLapDistance,

        /// <summary>
        /// Current Split Distance
        /// </summary>
        [LocalizableDescription("CurrentSplitDistance", typeof(Hd2NotTranslated))]
        [DisplayType(IsNumericValue = true)]
        CurrentSplitDistance,

        /// <summary>
        /// Bravarex current Lap From Start/Finish line
        /// </summary>
        [LocalizableDescription("BravarexCurrentLapFromStartFinishLine", typeof(Hd2Resources))]
        BravarexCurrentLapFromStartFinishLine,

        /// <summary>
        /// Bravarex current Lap From Split line
        /// </summary>
        [LocalizableDescription("BravarexCurrentLapFromSplitLine", typeof(Hd2Resources))]
        BravarexCurrentLapFromSplitLine,
    }
}
