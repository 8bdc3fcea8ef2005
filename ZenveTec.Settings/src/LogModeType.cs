namespace ZenveTec.Settings
{
    using Racelogic.Core;
    using ZenveTec.Settings.Properties;

    /// <summary>
    /// Options for Logging Mode
    /// </summary>
    public enum LogModeType
    {
        /// <summary>
        /// Only when moving. No parameter. Default.
        /// </summary>
        [LocalizableDescription("OnlyWhenMoving", typeof(Hd2Resources))]
        OnlyWhenMoving = 0,

        /// <summary>
        /// Continuous. No parameter.
        /// </summary>
        [LocalizableDescription("Continuous", typeof(Hd2Resources))]
        Continuous = 1,

        /// <summary>
        /// Advanced. Can specify up to 4 events which are either data parameters vs. a threshold or a combination of signals.
        /// </summary>
        [LocalizableDescription("Advanced", typeof(Hd2Resources))]
        Advanced = 2,

        /// <summary>
        /// Manual. No parameter.
        /// </summary>
        [LocalizableDescription("Manual", typeof(Hd2Resources))]
        Manual = 3
    }
}
