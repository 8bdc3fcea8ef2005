/*
 * Wraps a nullable lap-timing auto-detect flag in a toolkit value-changed message; the constructor
 * is private, so instances come only from the static factory.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenveTec.Settings.Messages
{
    public sealed class LapTimingModeChangedMessage : ValueChangedMessage<bool?>
    {
        private LapTimingModeChangedMessage(bool? isAutoDetect) : base(isAutoDetect)
        { }
        /// <summary>
        /// A null flag is accepted and becomes the message's Value unchanged.
        /// </summary>
        public static LapTimingModeChangedMessage Create(bool? isAutoDetect)
        {
            return new LapTimingModeChangedMessage(isAutoDetect);
        }
    }
}
