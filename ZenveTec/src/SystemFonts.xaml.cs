/*
 * Exposes the font families from Settings.SystemFonts through an instance property, reading them
 * again on each get.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace ZenveTec
{
    public class SystemFonts
    {
        public ReadOnlyCollection<FontFamily> AvailableFonts
        {
            get => Settings.SystemFonts.AvailableFonts;
        }
    }
}
