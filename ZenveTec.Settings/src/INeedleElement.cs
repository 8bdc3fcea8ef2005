namespace ZenveTec.Settings
{
    using System.Windows;

    /// <summary>
    /// Holds data concerning a needle
    /// </summary>
    public interface INeedleElement : ISceneElement
    {
        /// <summary>
        /// Gets the direction in which the needle rotates
        /// </summary>
        RotationType Rotation { get; }

        /// <summary>
        /// Gets the angle at which the needle points to its minimum value
        /// </summary>
        int MinimumRotationAngle { get; }

        /// <summary>
        /// Gets the angle at which the needle points to its maximum value
        /// </summary>
        int MaximumRotationAngle { get; }

        /// <summary>
        /// Gets the number of complete rotations of the needle
        /// </summary>
        int NumberOfRotations { get; }

        /// <summary>
        /// Gets the point about which the needle rotates
        /// </summary>
        Point RotationPoint { get; }

        /// <summary>
        /// Gets the cross-hair location
        /// </summary>
        Point CrossHairLocation { get; }
    }
}
