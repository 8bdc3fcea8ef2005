/*
 * Lists the channel configuration sections, and each member takes its display text from a
 * localized Resources entry through its LocalizableDescription attribute.
 */
namespace ZenveTec
{
    using Racelogic.Core;
    using ZenveTec.Properties;

    /// <summary>
    /// The available configuration types.
    /// </summary>
    public enum ChannelSettingsSection
    {
        /// <summary>
        /// Values follow declared order from Can = 0 to PerformanceTests = 3, so reordering the
        /// members changes any stored integer.
        /// </summary>
        [LocalizableDescription(nameof(Resources.CAN), typeof(Resources))]
        Can,

        [LocalizableDescription(nameof(Resources.MathsChannels), typeof(Resources))]
        MathsChannels,

        [LocalizableDescription(nameof(Resources.OBD), typeof(Resources))]
        Obd,

        [LocalizableDescription(nameof(Resources.PerformanceTests), typeof(Resources))]
        PerformanceTests
    }
}
