namespace ZenveTec.Settings
{
    using System.Windows.Media;

    /// <summary>
    /// Holds the details of a graph element
    /// </summary>
    public interface IGraphElement : ISceneElement
    {
        /// <summary>
        /// Gets the parameter details
        /// </summary>
        IParameterProperties Parameter { get; }

        /// <summary>
        /// Gets the second trace details
        /// </summary>
        IParameterProperties DataSource2 { get; }

        /// <summary>
        /// Gets the colour of the graph line
        /// </summary>
        Color LineColour { get; }

        /// <summary>
        /// Gets the colour of the second line
        /// </summary>
        Color Line2Colour { get; }

        /// <summary>
        /// Gets the colour of the graph background
        /// </summary>
        Color BackgroundColour { get; }

        /// <summary>
        /// Gets the colour of the axes
        /// </summary>
        Color AxisColour { get; }

        /// <summary>
        /// Gets the time window in seconds
        /// </summary>
        double TimeWindowSeconds { get; }

        /// <summary>
        /// Gets the thickness of the line(s)
        /// </summary>
        int TraceThickness { get; }

        /// <summary>
        /// Gets a value indicating whether the graph has a second trace
        /// </summary>
        bool HasSecondTrace { get; }

        /// <summary>
        /// Gets a value indicating whether the second trace uses the y-axis of the first trace
        /// </summary>
        bool SecondTraceUsesTrace1Yaxis { get; }

        /// <summary>
        /// Gets the range minimum
        /// </summary>
        double RangeMinimum { get; }

        /// <summary>
        /// Gets the range maximum
        /// </summary>
        double RangeMaximum { get; }

        /// <summary>
        /// Gets the range minimum of the second trace
        /// </summary>
        double Range2Minimum { get; }

        /// <summary>
        /// Gets the range maximum of the second trace
        /// </summary>
        double Range2Maximum { get; }
    }
}
