using System.Collections.Generic;
using Racelogic.CanPackage;

namespace ZenveTec
{
    /// <summary>
    /// This message is used to ask for all CAN signals in the vehicle database that match the 
    /// manufacturer, model and signal names passed in.
    /// </summary>
    public class RequestMatchingCanSignalsMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestMatchingCanSignalsMessage"/> class.
        /// </summary>
        /// <param name="manufacturerName">Name of the manufacturer.</param>
        /// <param name="modelName">Name of the model.</param>
        /// <param name="signalName">Name of the signal.</param>
        public RequestMatchingCanSignalsMessage(string manufacturerName, string modelName, string signalName)
        {
            // The three names are fixed at construction; only MatchingSignals is written
            // afterwards.
            this.ManufacturerName = manufacturerName;
            this.ModelName = modelName;
            // MatchingSignals is left null until a receiver fills it, so a null after Send means
            // no receiver answered, which differs from an empty list of matches.
            this.SignalName = signalName;
        }

        /// <summary>
        /// Gets the name of the manufacturer.
        /// </summary>
        /// <value>
        /// The name of the manufacturer.
        /// </value>
        public string ManufacturerName { get; }

        /// <summary>
        /// Gets the name of the model.
        /// </summary>
        /// <value>
        /// The name of the model.
        /// </value>
        public string ModelName { get; }

        /// <summary>
        /// Gets the name of the signal.
        /// </summary>
        /// <value>
        /// The name of the signal.
        /// </value>
        public string SignalName { get; }

        /// <summary>
        /// Gets or sets the matching signals.
        /// </summary>
        /// <value>
        /// The matching signals.
        /// </value>
        public List<Signal> MatchingSignals { get; set; }
    }
}
