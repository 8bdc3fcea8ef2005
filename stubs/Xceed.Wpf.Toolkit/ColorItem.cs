// Stand-in for the outside toolkit's Xceed.Wpf.Toolkit.ColorItem (not served by any registry).
// A colour offered by a colour picker, with the name shown for it.
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorItem
    {
        public ColorItem(Color? color, string name)
        {
            Color = color;
            Name = name;
        }

        public Color? Color { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name ?? Color?.ToString() ?? string.Empty;
        }
    }
}
