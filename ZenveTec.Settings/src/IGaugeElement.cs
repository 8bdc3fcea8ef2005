namespace ZenveTec.Settings
{
    /// <summary>
    /// Holds the details of a gauge element
    /// </summary>
    public interface IGaugeElement : ISceneElement
    {
        /// <summary>
        /// Gets the parameter details
        /// </summary>
        IParameterProperties Parameter { get; }

        /// <summary>
        /// Gets the range minimum
        /// </summary>
        double RangeMinimum { get; }

        /// <summary>
        /// Gets the range maximum
        /// </summary>
        double RangeMaximum { get; }

        /// <summary>
        /// Gets the needle element for this gauge
        /// </summary>
        INeedleElement Needle { get; }
    }
}
