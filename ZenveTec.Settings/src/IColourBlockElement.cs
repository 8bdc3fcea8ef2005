namespace ZenveTec.Settings
{
    using System.Windows.Media;

    /// <summary>
    /// Holds the data for an colour block element
    /// </summary>
    public interface IColourBlockElement : ISceneElement
    {
        /// <summary>
        /// Gets the parameter details
        /// </summary>
        IParameterProperties Parameter { get; }

        /// <summary>
        /// Gets the starting colour
        /// </summary>
        Color StartColour { get; }

        /// <summary>
        /// Gets the colour to change over to at stop 1
        /// </summary>
        Color Stop1Colour { get; }

        /// <summary>
        /// Gets the colour to change over to at stop 2
        /// </summary>
        Color Stop2Colour { get; }

        /// <summary>
        /// Gets the final colour
        /// </summary>
        Color EndColour { get; }

        /// <summary>
        /// Gets the stop 1 value
        /// </summary>
        double Stop1Value { get; }

        /// <summary>
        /// Gets the stop 2 value
        /// </summary>
        double Stop2Value { get; }

        /// <summary>
        /// Gets the minimum value for the range
        /// </summary>
        double RangeMinimum { get; }

        /// <summary>
        /// Gets the maximum value for the range
        /// </summary>
        double RangeMaximum { get; }

        /// <summary>
        /// Gets a value indicating whether the stops are to be calculated automatically
        /// </summary>
        bool AutoCalculateStopValues { get; }
    }
}
