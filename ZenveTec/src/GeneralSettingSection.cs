/*
 * Sections of the Settings window listed in the Toolbox; most members take their display text from
 * a Resources entry through LocalizableDescription.
 */
namespace ZenveTec
{
    using Racelogic.Core;
    using ZenveTec.Properties;

    /// <summary>
    /// Represents the possible Settings windows sections shown in the Toolbox.
    /// </summary>
    public enum GeneralSettingSection 
    {
        [LocalizableDescription(nameof(Resources.Logging), typeof(Resources))]
        Logging,
        [LocalizableDescription(nameof(Resources.Smoothing), typeof(Resources))]
        Smoothing,
        [LocalizableDescription(nameof(Resources.Video), typeof(Resources))]
        Video,
        [LocalizableDescription(nameof(Resources.Audio), typeof(Resources))]
        Audio,
        [LocalizableDescription(nameof(Resources.Serial), typeof(Resources))]
        Serial,
        [LocalizableDescription(nameof(Resources.StaticTarget), typeof(Resources))]
        StaticTarget,
        [LocalizableDescription(nameof(Resources.Bluetooth), typeof(Resources))]
        Bluetooth,
        /// <summary>
        /// Satellites has no LocalizableDescription, unlike its neighbours, so no localized text is
        /// attached to it.
        /// </summary>
        Satellites,
        [LocalizableDescription(nameof(Resources.VbController), typeof(Resources))]
        VbController,
        [LocalizableDescription(nameof(Resources.GeoFencing), typeof(Resources))]
        GeoFencing,
        /// <summary>
        /// Hdmi and Ethernet name a Resources key but pass NotTranslated as the resource type, so
        /// their text is read from that type.
        /// </summary>
        [LocalizableDescription(nameof(Resources.Hdmi), typeof(NotTranslated))]
        Hdmi,
        [LocalizableDescription(nameof(Resources.Ethernet), typeof(NotTranslated))]
        Ethernet,

        /// <summary>
        /// Customer, last at value 12, also has no description attribute.
        /// </summary>
        Customer
    }
}
