namespace ZenveTec.Settings
{
    using Racelogic.Core;
    using ZenveTec.Settings.Properties;

    /// <summary>
    /// Holds the options for flipping the video image
    /// </summary>
    public enum ImageFlipOption
    {
        /// <summary>
        /// Auto: Use light sensor if connected, otherwise assume standard mount
        /// </summary>
        [LocalizableDescription("VideoImageFlip_Auto", typeof(Hd2Resources))]
        [ImageFlipOption(VideoImageFlip.Auto, VideoImageFlip.ZeroDegrees)]
        Auto,

        /// <summary>
        /// Standard: Upright camera with driver viewing screen
        /// </summary>
        [LocalizableDescription("VideoImageFlip_Standard", typeof(Hd2Resources))]
        [ImageFlipOption(VideoImageFlip.ZeroDegrees, VideoImageFlip.ZeroDegrees)]
        Standard,

        /// <summary>
        /// Inverted mount: Upside-down camera with driver viewing screen
        /// </summary>
        [LocalizableDescription("VideoImageFlip_InvertedMount", typeof(Hd2Resources))]
        [ImageFlipOption(VideoImageFlip.OneHundredAndEightyDegrees, VideoImageFlip.OneHundredAndEightyDegrees)]
        InvertedMount,

        /// <summary>
        /// Rear View: Upright camera viewing the screen
        /// </summary>
        [LocalizableDescription("VideoImageFlip_RearView", typeof(Hd2Resources))]
        [ImageFlipOption(VideoImageFlip.ZeroDegrees, VideoImageFlip.OneHundredAndEightyDegrees)]
        RearView,

        /// <summary>
        /// Rear View Inverted mount: Upside-down camera viewing the screen
        /// </summary>
        [LocalizableDescription("VideoImageFlip_RearViewInvertedMount", typeof(Hd2Resources))]
        [ImageFlipOption(VideoImageFlip.OneHundredAndEightyDegrees, VideoImageFlip.ZeroDegrees)]
        RearViewInvertedMount,
    }
}
