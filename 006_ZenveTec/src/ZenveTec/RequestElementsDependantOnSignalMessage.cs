using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// This message is sent by a CAN signal and an Output element will register itself if it needs to know about the CAN signal as it is going to change
    /// This message is used to enable corresponding elements to be updated, such as changing the scale to zero if a signal is removed
    /// </summary>
    public class RequestElementsDependantOnSignalMessage : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestElementsDependantOnSignalMessage"/> class.
        /// </summary>
        /// <param name="signal">The signal which we are interested in knowing whether any elements are dependant upon</param>
        public RequestElementsDependantOnSignalMessage(CanSignal signal)
        {
            // The signal is fixed at construction; receivers read it and add themselves to
            // DependantElements.
            this.Signal = signal;
            // Starts empty so the sender can tell after Send whether any element depends on the
            // signal; an empty list means none do.
            this.DependantElements = new List<object>();
        }

        /// <summary>
        /// Gets the signal
        /// </summary>
        public CanSignal Signal { get; }

        /// <summary>
        /// Gets the list of elements which are dependant upon the signal
        /// </summary>
        public List<object> DependantElements { get; }
    }
}
