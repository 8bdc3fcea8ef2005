using GalaSoft.MvvmLight.Messaging;

namespace VBoxVideo.Can.Messages
{
    /// <summary>
    /// Carries the signal and multiplexor limits back to the sender, with a null maximum when there
    /// is no value.
    /// </summary>
    public class RequestMaximumSignalCountsMessage : MessageBase
    {
        public bool HasCanSignalLimit;
        public bool HasMultiplexorLimit;
        public int? MaximumCanSignals;
        public int? MaximumMultiplexors;
    }
}
