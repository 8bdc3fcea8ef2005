using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenveTec.Settings
{
    /// <summary>
    /// A message to tell subscribers whether HDMI is enabled.
    /// </summary>
    public sealed class HdmiEnabledMessage : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HdmiEnabledMessage"/> class.
        /// </summary>
        /// <param name="isEnabled">if HDMIEnabled.</param>
        private HdmiEnabledMessage(bool isEnabled)
            : base(isEnabled)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="HdmiEnabledMessage"/> class.
        /// </summary>
        /// <param name="isEnabled">Whether HDMI is enabled.</param>
        /// <returns>A new instance of the <see cref="HdmiEnabledMessage"/> class.</returns>
        public static HdmiEnabledMessage Create(bool isEnabled)
        {
            // Private constructor forces callers through Create, so every instance is built with
            // the enabled flag set once and carried unchanged to each recipient.
            return new HdmiEnabledMessage(isEnabled);
        }
    }
}
