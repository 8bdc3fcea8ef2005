/*
 * Comparison operators for data control evaluation, each shown through a localized description
 * from Resources.
 */
namespace ZenveTec
{
    using Racelogic.Core;
    using ZenveTec.Properties;

    /// <summary>
    /// Represents the different logic operators for comparison.
    /// </summary>
    public enum DataControlEvaluation
    {
        /// <summary>
        /// Values follow declared order from Equal = 0 through NotBetween = 6, so inserting or
        /// reordering members shifts any stored integer.
        /// </summary>
        [LocalizableDescription(nameof(Resources.Equal), typeof(Resources))]
        Equal,
        [LocalizableDescription(nameof(Resources.GreaterThan), typeof(Resources))]
        GreaterThan,
        [LocalizableDescription(nameof(Resources.GreaterThanOrEqual), typeof(Resources))]
        GreaterThanOrEqual,
        [LocalizableDescription(nameof(Resources.LessThan), typeof(Resources))]
        LessThan,
        [LocalizableDescription(nameof(Resources.LessThanOrEqual), typeof(Resources))]
        LessThanOrEqual,
        [LocalizableDescription(nameof(Resources.Between), typeof(Resources))]
        Between,
        [LocalizableDescription(nameof(Resources.NotBetween), typeof(Resources))]
        NotBetween
    }
}
