using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// This message is sent by a CAN signal and an Output element will register itself if it needs to know about the CAN signal as it is going to change
    /// This message is used to enable corresponding elements to be updated, such as changing the scale to zero if a signal is removed
    /// The reply is the list of those elements.
    /// </summary>
    public class RequestElementsDependantOnSignalMessage : RequestMessage<List<object>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestElementsDependantOnSignalMessage"/> class.
        /// </summary>
        /// <param name="signal">The signal which we are interested in knowing whether any elements are dependant upon</param>
        public RequestElementsDependantOnSignalMessage(CanSignal signal)
        {
            // The signal is fixed at construction; the receiver reads it and replies with the
            // elements that depend on it.
            this.Signal = signal;
        }

        /// <summary>
        /// Gets the signal
        /// </summary>
        public CanSignal Signal { get; }

        /// <summary>
        /// Gets the list of elements which are dependant upon the signal; empty when nobody replied,
        /// as then no element depends on the signal.
        /// </summary>
        public List<object> DependantElements => HasReceivedResponse ? Response : new List<object>();
    }
}
