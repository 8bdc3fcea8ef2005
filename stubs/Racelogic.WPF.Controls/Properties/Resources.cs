// Stand-in for the outside library's Racelogic.WPF.Controls.Properties.Resources (not served by any registry).
// The controls' validation messages, read from Resources.resx in the current UI culture.
using System.Globalization;
using System.Resources;

namespace Racelogic.WPF.Controls.Properties
{
    public static class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("Racelogic.WPF.Controls.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>Said when a box that needs a value is left empty.</summary>
        public static string EmptyValidationError => ResourceManager.GetString(nameof(EmptyValidationError), Culture);

        /// <summary>Said when a value is above the maximum; {0} is the maximum.</summary>
        public static string TooLargeValidationError => ResourceManager.GetString(nameof(TooLargeValidationError), Culture);

        /// <summary>Said when a value is below the minimum; {0} is the minimum.</summary>
        public static string TooSmallValidationError => ResourceManager.GetString(nameof(TooSmallValidationError), Culture);
    }
}
