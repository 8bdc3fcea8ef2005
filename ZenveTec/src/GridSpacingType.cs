/*
 * Grid spacing choices whose explicit values equal the spacing they name, so casting to int yields
 * the number directly.
 */
namespace ZenveTec
{
    using Racelogic.Core;
    using ZenveTec.Properties;

    /// <summary>
    /// The values are not consecutive (5, 10, 15, 20, 30, 40, 50), so a member's value is not its
    /// position in the list; (int)GridSpacingType.Fifteen is 15, not 2.
    /// </summary>
    public enum GridSpacingType
    {
        [LocalizableDescription(nameof(Resources.Five), typeof(Resources))]
        Five = 5,
        [LocalizableDescription(nameof(Resources.Ten), typeof(Resources))]
        Ten = 10,
        [LocalizableDescription(nameof(Resources.Fifteen), typeof(Resources))]
        Fifteen = 15,
        [LocalizableDescription(nameof(Resources.Twenty), typeof(Resources))]
        Twenty = 20,
        [LocalizableDescription(nameof(Resources.Thirty), typeof(Resources))]
        Thirty = 30,
        [LocalizableDescription(nameof(Resources.Forty), typeof(Resources))]
        Forty = 40,
        [LocalizableDescription(nameof(Resources.Fifty), typeof(Resources))]
        Fifty = 50
    }
}
