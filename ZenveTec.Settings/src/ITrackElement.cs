namespace ZenveTec.Settings
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Read-only data for a track element
    /// </summary>
    public interface ITrackElement : ISceneElement
    {
        /// <summary>
        /// Gets a value indicating whether to detect the track
        /// </summary>
        bool AutoDetect { get; }

        /// <summary>
        /// Gets the colour of the track
        /// </summary>
        Color Colour { get; }

        /// <summary>
        /// Gets a value indicating whether to fill the track
        /// </summary>
        bool IsFilled { get; }

        /// <summary>
        /// Gets the outline colour
        /// </summary>
        Color OutlineColour { get; }

        /// <summary>
        /// Gets a value indicating whether the outline is visible
        /// </summary>
        bool IsOutlineVisible { get; }

        /// <summary>
        /// Gets the outline width
        /// </summary>
        int OutlineWidth { get; }

        /// <summary>
        /// Gets a value indicating whether to show split times
        /// </summary>
        bool ShowSplits { get; }

        /// <summary>
        /// Gets a value indicating whether the position marker is user defined
        /// </summary>
        bool UserDefinedPositionImage { get; }

        /// <summary>
        /// Gets the position colour
        /// </summary>
        Color PositionColour { get; }

        /// <summary>
        /// Gets the name of the marker image to be used
        /// </summary>
        string PositionIndicatorImage { get; }

        /// <summary>
        /// Gets or sets the name of the position indicator used when saving.
        /// </summary>
        /// <value>
        /// The name of the position indicator element used when saving.
        /// </value>
        string PositionIndicatorSaveName { get; set; }

        /// <summary>
        /// Gets the size of the track position indicator image
        /// </summary>
        Size PositionIndicatorImageSize { get; }

        /// <summary>
        /// Gets a value indicating whether this is a user-defined track
        /// </summary>
        bool IsUserTrack { get; }

        /// <summary>
        /// Gets the track image size in metres
        /// </summary>
        Point TrackSizeInMetres { get; }

        /// <summary>
        /// Gets the track position in metres
        /// </summary>
        Point[] TrackPositionInMetres { get; }

        /// <summary>
        /// Gets the country for this track
        /// </summary>
        Country Country { get; }

        /// <summary>
        /// Gets the circuit for this track
        /// </summary>
        Circuit Circuit { get; }
    }
}
