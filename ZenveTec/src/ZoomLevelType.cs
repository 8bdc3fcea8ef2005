/*
 * Scene magnification levels; every value except FitToScreen equals its percentage, so
 * OneHundredFiftyPercent is 150.
 */
namespace ZenveTec
{
    using System;

    /// <summary>
    /// Enum for the level of magnification for the Scene - ensure no duplicate values as used as key in Dictionary.
    /// </summary>
    public enum ZoomLevelType
    {
        /// <summary>
        /// FitToScreen is 0 rather than a percentage, so value / 100.0 gives 0 for it and it cannot
        /// serve as a scale factor the way the other members can.
        /// </summary>
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.FitToScreen), typeof(ZenveTec.Properties.Resources))]
        FitToScreen = 0,
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.OneHundredPercent), typeof(ZenveTec.Properties.Resources))]
        OneHundredPercent = 100,
        /// <summary>
        /// Worked scale: OneHundredTwentyFivePercent is 125, and 125 / 100.0 = 1.25.
        /// </summary>
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.OneHundredTwentyFivePercent), typeof(ZenveTec.Properties.Resources))]
        OneHundredTwentyFivePercent = 125,
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.OneHundredFiftyPercent), typeof(ZenveTec.Properties.Resources))]
        OneHundredFiftyPercent = 150,
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.TwoHundredPercent), typeof(ZenveTec.Properties.Resources))]
        TwoHundredPercent = 200,
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.TwoHundredFiftyPercent), typeof(ZenveTec.Properties.Resources))]
        TwoHundredFiftyPercent = 250,
        /// <summary>
        /// The steps are uneven (25, then 50, then 100, then 500 at the top), so the next level
        /// cannot be found by adding a fixed step to a value.
        /// </summary>
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.ThreeHundredPercent), typeof(ZenveTec.Properties.Resources))]
        ThreeHundredPercent = 300,
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.FourHundredPercent), typeof(ZenveTec.Properties.Resources))]
        FourHundredPercent = 400,
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.FiveHundredPercent), typeof(ZenveTec.Properties.Resources))]
        FiveHundredPercent = 500,
        /// <summary>
        /// OneThousandPercent = 1000 is the largest value, ten times OneHundredPercent.
        /// </summary>
        [Racelogic.Core.LocalizableDescription(nameof(ZenveTec.Properties.Resources.OneThousandPercent), typeof(ZenveTec.Properties.Resources))]
        OneThousandPercent = 1000
    }
}
