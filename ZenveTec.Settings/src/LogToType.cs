namespace ZenveTec.Settings
{
    using Racelogic.Core;
    using ZenveTec.Settings.Properties;

    /// <summary>
    /// Open where to logg to
    /// </summary>
    public enum LogToType
    {
        /// <summary>
        /// Sd card
        /// </summary>
        [LocalizableDescription("SdCard", typeof(Hd2Resources))]
        SdCard = 0,

        /// <summary>
        /// Usb drive
        /// </summary>
        [LocalizableDescription("UsbDrive", typeof(Hd2Resources))]
        UsbDrive = 1
    }
}
