/*
 * View choices, each labelled from a Resources entry; CAN, MathsChannels, PerformanceTests and OBD
 * reuse the keys of ChannelSettingsSection.
 */
using Racelogic.Core;
using ZenveTec.Properties;

namespace ZenveTec
{
    /// <summary>
    /// Values follow declared order from Scene = 0 to Channels = 8, so they differ from
    /// ChannelSettingsSection values for shared names: CAN is 1 here but Can is 0 there.
    /// </summary>
    public enum ViewType
    {
        [LocalizableDescription(nameof(Resources.Scene), typeof(Resources))]
        Scene,
        [LocalizableDescription(nameof(Resources.CAN), typeof(Resources))]
        CAN,
        [LocalizableDescription(nameof(Resources.MathsChannels), typeof(Resources))]
        MathsChannels,
        [LocalizableDescription(nameof(Resources.PerformanceTests), typeof(Resources))]
        PerformanceTests,
        [LocalizableDescription(nameof(Resources.LapTiming), typeof(Resources))]
        LapTiming,
        [LocalizableDescription(nameof(Resources.PictureInPicture), typeof(Resources))]
        PictureInPicture,
        [LocalizableDescription(nameof(Resources.OBD), typeof(Resources))]
        OBD,
        [LocalizableDescription(nameof(Resources.General), typeof(Resources))]
        General,
        [LocalizableDescription(nameof(Resources.Channels), typeof(Resources))]
        Channels
    }
}
