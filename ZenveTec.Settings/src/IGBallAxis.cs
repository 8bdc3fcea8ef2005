namespace ZenveTec.Settings
{
    /// <summary>
    /// Data for a G-Ball axis
    /// </summary>
    public interface IGBallAxis
    {
        /// <summary>
        /// Gets the axis parameter
        /// </summary>
        IParameterProperties Parameter { get; }

        /// <summary>
        /// Gets the axis minimum
        /// </summary>
        double Minimum { get; }

        /// <summary>
        /// Gets the axis maximum
        /// </summary>
        double Maximum { get; }

        /// <summary>
        /// Gets the axis increase direction
        /// </summary>
        FillDirectionType IncreaseDirection { get; }
    }
}
