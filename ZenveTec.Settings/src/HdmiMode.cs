namespace ZenveTec.Settings
{
    using System.Diagnostics.CodeAnalysis;
    using Racelogic.Core;
    using ZenveTec.Settings.Properties;

    /// <summary>
    /// Different HDMI modes
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1307:Accessible fields should begin with upper-case letter", Justification = "These values must be lower case to match the unit config values")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:Field names should not contain underscore", Justification = "These values must contain underscore to match the unit config values")]
    public enum HdmiMode
    {
        /// <summary>
        /// HD2 hdmi is turned off
        /// </summary>
        [SupportedProducts(ProductType.None, ProductType.HD1, ProductType.HD2)]
        [LocalizableDescription("HdmiMode_off", typeof(Hd2NotTranslated))]
        off,

        /// <summary>
        /// Camera 1 on the HD2 is being displayed on the output
        /// </summary>
        [SupportedProducts(ProductType.None, ProductType.HD2)]
        [LocalizableDescription("HdmiMode_cam1", typeof(Hd2NotTranslated))]
        cam1,

        /// <summary>
        /// Camera 2 on the HD2 is being displayed on the output
        /// </summary>
        [SupportedProducts(ProductType.None, ProductType.HD2)]
        [LocalizableDescription("HdmiMode_cam2", typeof(Hd2NotTranslated))]
        cam2,

        /// <summary>
        /// the H2 multiplexor is being used
        /// </summary>
        [SupportedProducts(ProductType.None, ProductType.HD2)]
        [LocalizableDescription("HdmiMode_dm8148", typeof(Hd2NotTranslated))]
        dm8148,

        /// <summary>
        /// The HD1 output is enabled
        /// </summary>
        [SupportedProducts(ProductType.HD1)]
        [LocalizableDescription("HdmiMode_on", typeof(Hd2NotTranslated))]
        full,
    }
}
