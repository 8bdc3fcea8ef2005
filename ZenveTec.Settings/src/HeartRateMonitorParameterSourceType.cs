namespace ZenveTec.Settings
{
    using System;
    using Racelogic.Core;
    using ZenveTec.Settings.Properties;

    /// <summary>
    /// Enumeration of Heart Rate Monitor parameter sources
    /// </summary>
    public enum HeartRateMonitorParameterSourceType
    {
        /// <summary>
        /// Heart rate beats per minute.
        /// </summary>
        [LocalizableDescription("BeatsPerMinute", typeof(Hd2Resources))]
        [DisplayType(IsNumericValue = true)]
        BeatsPerMinute,

        /// <summary>
        /// Energy used in joules (watt of power)
        /// </summary>
        [LocalizableDescription("EnergyUsedJoules", typeof(Hd2Resources))]
        EnergyUsedJoules,

        /// <summary>
        /// 0 - Sensor detected, 1 - Sensor Contact, 2 - RRInterval detected, 3 - Energy Expended Detected
        /// </summary>
        Flags,
    }
}
