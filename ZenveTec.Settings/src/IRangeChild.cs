namespace ZenveTec.Settings
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Holds the read-only information about an image in a range carousel
    /// </summary>
    public interface IRangeChild
    {
        /// <summary>
        /// Gets the minimum value for visibility
        /// </summary>
        double Minimum { get; }

        /// <summary>
        /// Gets the maximum value for visibility
        /// </summary>
        double Maximum { get; }

        /// <summary>
        /// Gets the location of the image
        /// </summary>
        Point Location { get; }

        /// <summary>
        /// Gets the size of the image
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Gets the original size of the image (used for thumbnail generation)
        /// </summary>
        Size? OriginalSize { get; }

        /// <summary>
        /// Gets the background image this range uses
        /// </summary>
        string BackgroundImage { get; }

        /// <summary>
        /// Gets the text for this status element
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets the colour of the text for this status element
        /// </summary>
        Color Colour { get; }

        /// <summary>
        /// Gets the display type for this status element
        /// </summary>
        RangeDisplayType DisplayType { get; }
    }
}
