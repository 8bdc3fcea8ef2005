using Racelogic.LapTiming;

namespace ZenveTec
{
    /// <summary>
    /// Message sent when a lap timing property has changed
    /// </summary>
    public sealed class LapTimingPropertyChangedMessage
    {
        /// <summary>
        /// Property that has changed.
        /// </summary>
        public readonly string PropertyName;

        /// <summary>
        /// Instances come only from Create.
        /// </summary>
        private LapTimingPropertyChangedMessage(string propertyName)
        {
            PropertyName = propertyName;
        }

        /// <summary>
        /// Create a message containing a property that was changed.
        /// </summary>
        /// <param name="propertyName">PropertyName that was changed.</param>
        public static LapTimingPropertyChangedMessage Create(string propertyName)
        {
            return new LapTimingPropertyChangedMessage(propertyName);
        }
    }
}
