namespace ZenveTec.Settings
{
    /// <summary>
    /// Allows access to the parameter of a text box
    /// </summary>
    public interface IParameterProperties
    {
        /// <summary>
        /// Gets or sets the parameter type
        /// </summary>
        ParameterSourceType ParameterSource { get; set; }

        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        object Parameter { get; set; }

        /// <summary>
        /// Gets or sets the performance test display type. This can be
        /// the distance or the speed.
        /// </summary>
        PerformanceTestDisplayType PerformanceTestDisplay { get; set; }
    }
}
