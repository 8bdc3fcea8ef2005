namespace ZenveTec.Settings
{
    using System.Windows.Media;

    /// <summary>
    /// Holds the read-only data of a bar graphic
    /// </summary>
    public interface IBarGraphic : ISceneElement
    {
        /// <summary>
        /// Gets the colour of the bargraphic
        /// </summary>
        Color Colour { get; }

        /// <summary>
        /// Gets the fill direction used for the bar graphic
        /// </summary>
        FillDirectionType FillDirection { get; }

        /// <summary>
        /// Gets the position of the minimum value within the element
        /// </summary>
        MinimumValuePosition MinimumPosition { get; }

        /// <summary>
        /// Gets the range minimum value
        /// </summary>
        double RangeMinimum { get; }

        /// <summary>
        /// Gets the range maximum value
        /// </summary>
        double RangeMaximum { get; }
    }
}
