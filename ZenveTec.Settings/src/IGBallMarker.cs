namespace ZenveTec.Settings
{
    using System.Windows.Media;

    /// <summary>
    /// Properties of a G-Ball marker
    /// </summary>
    public interface IGBallMarker : ISceneElement
    {
        /// <summary>
        /// Gets a value indicating whether the marker uses a user-supplied image
        /// </summary>
        bool UserImage { get; }

        /// <summary>
        /// Gets the marker colour
        /// </summary>
        Color Colour { get; }
    }
}
