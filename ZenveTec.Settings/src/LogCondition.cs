using Racelogic.Core;
using ZenveTec.Settings.Properties;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Logging Event condition. It is used during an advanced logging event to determin if a value is in
    /// some state
    /// </summary>
    public enum LogCondition
    {
        /// <summary>
        /// the value is equal to the specified value
        /// </summary>
        [LocalizableDescription("Equal", typeof(Hd2Resources))] equal,
        
        /// <summary>
        /// the value is above the specified value
        /// </summary>
        [LocalizableDescription("GreaterThan", typeof(Hd2Resources))] above,

        /// <summary>
        /// the value is equal to or above the specified value
        /// </summary>
        [LocalizableDescription("GreaterThanOrEqual", typeof(Hd2Resources))] above_equal,

        /// <summary>
        /// the value is below the specified value 
        /// </summary>
        [LocalizableDescription("LessThan", typeof(Hd2Resources))] below,

        /// <summary>
        /// the value is equal to or below the specified value
        /// </summary>
        [LocalizableDescription("LessThanOrEqual", typeof(Hd2Resources))] below_equal,
        
        /// <summary>
        /// the value is between and including the specified values of this condition
        /// </summary>
        [LocalizableDescription("Between", typeof(Hd2Resources))] between
    }
}
