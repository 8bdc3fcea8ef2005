namespace ZenveTec.Settings
{
    using System.Windows.Media;

    /// <summary>
    /// Holds the data for a shape element
    /// </summary>
    public interface IShapeElement : ISceneElement
    {
        /// <summary>
        /// Gets or sets the type of shape
        /// </summary>
        ShapeType Shape { get; set; }

        /// <summary>
        /// Gets or sets the colour
        /// </summary>
        Color Colour { get; set; }

        /// <summary>
        /// Gets or sets the angle of rotation
        /// </summary>
        AngleOfRotationType AngleOfRotation { get; set; }

        /// <summary>
        /// Gets or sets the thickness of a line (if a line)
        /// </summary>
        int LineThickness { get; set; }

        /// <summary>
        /// Gets or sets a value indicating direction a line is drawn in
        /// </summary>
        FillDirectionType LineDirection { get; set; }

        /// <summary>
        /// Gets or sets a value whether this shape is filled
        /// </summary>
        bool IsFilled { get; set; }

        /// <summary>
        /// Gets or sets a value as to how large the rounded edges will be
        /// </summary>
        int CornerRadius { get; set; }
    }
}
