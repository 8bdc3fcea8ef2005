namespace ZenveTec.Settings
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds the data for a range status element
    /// </summary>
    public interface IRangeElement : ISceneElement
    {
        /// <summary>
        /// Gets the parameter details
        /// </summary>
        IParameterProperties Parameter { get; }

        /// <summary>
        /// Gets the typeface options for the range element
        /// </summary>
        TypeFaceOptions TypeFaceOptions { get; }

        /// <summary>
        /// Gets the child images comprising the status element
        /// </summary>
        IReadOnlyList<IRangeChild> AvailableRanges { get; }

        /// <summary>
        /// Gets the index of the visible image in a carousel
        /// </summary>
        int SelectedRangeIndex { get; }

        /// <summary>
        /// Gets the time to change a carousel image in seconds
        /// </summary>
        int CarouselChangeTimeSeconds { get; }

        /// <summary>
        /// Gets the background image for a carousel
        /// </summary>
        string CarouselBackgroundImage { get; }
    }
}
