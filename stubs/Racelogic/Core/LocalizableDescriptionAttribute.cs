// Stand-in for the outside library's Racelogic.Core.LocalizableDescriptionAttribute (not served by any registry).
// A description read from a resource class (one with a static ResourceManager, as resx designers make) by key.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Racelogic.Core
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceKey;
        private readonly Type resourceType;

        public LocalizableDescriptionAttribute(string resourceKey, Type resourceType)
        {
            this.resourceKey = resourceKey;
            this.resourceType = resourceType;
        }

        /// <summary>The text for the current UI culture (or the resource class's own Culture when it is set).</summary>
        public override string Description => GetDescription(null);

        /// <summary>
        /// Looks the key up in the resource class. A null culture means the class's Culture property, or the
        /// current UI culture; the invariant culture gives the neutral (untranslated) text. Falls back to a static
        /// string property named like the key, then to the key itself.
        /// </summary>
        internal string GetDescription(CultureInfo culture)
        {
            if (string.IsNullOrEmpty(resourceKey) || resourceType == null)
            {
                return resourceKey ?? string.Empty;
            }

            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            if (resourceType.GetProperty("ResourceManager", flags)?.GetValue(null) is ResourceManager manager)
            {
                if (culture == null)
                {
                    culture = resourceType.GetProperty("Culture", flags)?.GetValue(null) as CultureInfo ?? CultureInfo.CurrentUICulture;
                }

                string text = manager.GetString(resourceKey, culture);
                if (text != null)
                {
                    return text;
                }
            }

            if (resourceType.GetProperty(resourceKey, flags)?.GetValue(null) is string value)
            {
                return value;
            }

            return resourceKey;
        }
    }
}
