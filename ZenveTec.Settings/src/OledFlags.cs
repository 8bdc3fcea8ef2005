using System;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Options for OLED hardware logging
    /// </summary>
    [Flags]
    public enum OledFlags : byte
    {
        /// <summary>
        /// Lateral, Longitudinal and Vertical acceleration in m/s^2
        /// </summary>
        Default = 0x07,

        /// <summary>
        /// Parameter B is the Lap Distance
        /// </summary>
        LapDistance = 0x10,

        /// <summary>
        ///  Parameter B is DeltaV in Kph
        /// Delta V parameter is in metres per second so this option converts to Kph which is more useful.
        /// </summary>
        DeltaV = 0x08
    }
}
