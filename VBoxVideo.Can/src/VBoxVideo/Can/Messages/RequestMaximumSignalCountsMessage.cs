using CommunityToolkit.Mvvm.Messaging.Messages;

namespace VBoxVideo.Can.Messages
{
    /// <summary>
    /// Asks for the signal and multiplexor limits. The reply carries them back to the sender, with a
    /// null maximum when there is no value; with no reply there is no limit.
    /// </summary>
    public class RequestMaximumSignalCountsMessage
        : RequestMessage<(bool HasCanSignalLimit, bool HasMultiplexorLimit, int? MaximumCanSignals, int? MaximumMultiplexors)>
    {
        public bool HasCanSignalLimit => HasReceivedResponse && Response.HasCanSignalLimit;
        public bool HasMultiplexorLimit => HasReceivedResponse && Response.HasMultiplexorLimit;
        public int? MaximumCanSignals => HasReceivedResponse ? Response.MaximumCanSignals : null;
        public int? MaximumMultiplexors => HasReceivedResponse ? Response.MaximumMultiplexors : null;
    }
}
