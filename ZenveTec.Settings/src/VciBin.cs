using System.Collections.Generic;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Describes a CAN message entry, optionally with multiplexor details.
    /// </summary>
    public class VciBin
    {
        /// <summary>
        /// The Can Bus
        /// </summary>
        public readonly int Bus;

        /// <summary>
        /// The Can Id
        /// </summary>
        public readonly int Identifier;

        /// <summary>
        /// Can signal dlc
        /// </summary>
        public readonly int Dlc;
        /// <summary>
        /// The Source.
        /// </summary>
        public readonly string Source;
        /// <summary>
        /// The Signal Attributes for the Multiplexor Signal
        /// </summary>
        public readonly string MultiplexorSignalAttributes;
        /// <summary>
        /// The Value for the Multiplexor Signal
        /// </summary>
        public readonly float MultiplexorValue;

        /// <summary>
        /// Empty for entries built without a multiplexor.
        /// </summary>
        public readonly string MultiplexorName;

        public readonly List<CanSignal> Signals = new List<CanSignal>();

        /// <summary>
        /// Creates an entry with multiplexor details.
        /// </summary>
        /// <param name="bus">The can bus.</param>
        /// <param name="id">The can id.</param>
        /// <param name="dlc">The data length code.</param>
        /// <param name="source">The source.</param>
        /// <param name="multiplexorSignalAttributesAsString">The multiplexor signal attributes.</param>
        /// <param name="multiplexorValue">The multiplexor value.</param>
        /// <param name="multiplexorName">The multiplexor name.</param>
        public VciBin(int bus, int id, int dlc, string source, string multiplexorSignalAttributesAsString, float multiplexorValue, string multiplexorName)
        {
            // Values are stored as given, with no range checks on bus, identifier or length code.
            Bus = bus;
            Identifier = id;
            Dlc = dlc;
            Source = source;
            MultiplexorSignalAttributes = multiplexorSignalAttributesAsString;
            MultiplexorName = multiplexorName;
            MultiplexorValue = multiplexorValue;
        }

        /// <summary>
        /// Creates an entry without a multiplexor.
        /// </summary>
        /// <param name="bus">The can bus.</param>
        /// <param name="id">The can id.</param>
        /// <param name="dlc">The data length code.</param>
        /// <param name="source">The source.</param>
        public VciBin(int bus, int id, int dlc, string source)
        {
            Bus = bus;
            Identifier = id;
            Dlc = dlc;
            Source = source;
            // Entries without a multiplexor get empty strings and a value of 0, so a real
            // multiplexor value of 0 looks the same as none.
            MultiplexorSignalAttributes = "";
            MultiplexorName = "";
            MultiplexorValue = 0;
        }
    }
}
