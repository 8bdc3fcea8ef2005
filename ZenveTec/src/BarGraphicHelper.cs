/*
 * Carries the settings a BarGraphic constructor needs to rebuild a bar: colour, fill direction,
 * inversion, location, value range and size. The constructor builds fresh Point and Size values
 * from each argument's components.
 */
namespace ZenveTec
{
    internal struct BarGraphicHelper
    {
        internal readonly System.Windows.Media.Color Colour;
        internal readonly FillDirectionType FillDirection;
        internal readonly bool Inverted;
        internal readonly System.Windows.Point Location;
        /// <summary>
        /// X holds the range minimum and Y the range maximum.
        /// </summary>
        internal readonly System.Windows.Point Range;
        internal readonly System.Windows.Size Size;

        internal BarGraphicHelper(System.Windows.Media.Color colour, FillDirectionType fillDirection, bool inverted, System.Windows.Point location, System.Windows.Point range, System.Windows.Size size)
        {
            this.Colour = colour;
            this.FillDirection = fillDirection;
            this.Inverted = inverted;
            this.Location = new System.Windows.Point(location.X, location.Y);
            this.Range = new System.Windows.Point(range.X, range.Y);
            this.Size = new System.Windows.Size(size.Width, size.Height);
        }
    }
}
