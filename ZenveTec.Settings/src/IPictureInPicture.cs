namespace ZenveTec.Settings
{
    using System.Windows;

    /// <summary>
    /// Data relating to a picture in picture value
    /// </summary>
    public interface IPictureInPicture
    {
        /// <summary>
        /// Gets or sets the background image for the PiP
        /// Only valid for HD2 scenes
        /// </summary>
        string PiPBackgroundImage { get; set; }

        /// <summary>
        /// Gets or sets the height of the camera output.
        /// </summary>
        double CameraHeight { get; set; }

        /// <summary>
        /// Gets or sets the width of the camera output.
        /// </summary>
        double CameraWidth { get; set; }

        /// <summary>
        /// Gets or sets the frames per second of this PiP
        /// </summary>
        /// <remarks>
        /// If this is not set then the top level FPS should be used
        /// </remarks>
        FramesPerSecondType? FramesPerSecond { get; set; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>
        /// The index of the picture in picture.
        /// </value>
        int Index { get; }
        
        /// <summary>
        /// Gets the input region.
        /// </summary>
        /// <value>
        /// The input region.
        /// </value>
        Rect InputRegion { get; }

        /// <summary>
        /// Gets or sets the value of the image flip options
        /// </summary>
        ImageFlipOption? ImageFlip { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        Point Location { get; set; }

        /// <summary>
        /// Gets or sets the exposure.
        /// </summary>
        Exposure Exposure { get; set; }

        /// <summary>
        /// Gets or sets the Field of View value
        /// </summary>
        /// <remarks>
        /// This may be null if not set
        /// </remarks>
        FieldOfView? FieldOfView { get; set; }
    }
}
