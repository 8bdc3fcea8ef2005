namespace ZenveTec.Settings
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds the read-only information about a bar graph element
    /// </summary>
    public interface IBarElement : ISceneElement
    {
        /// <summary>
        /// Gets the parameter details
        /// </summary>
        IParameterProperties Parameter { get; }

        /// <summary>
        /// Gets the bar graphics composing the bar graph
        /// </summary>
        IReadOnlyList<IBarGraphic> BarGraphics { get; }
    }
}
