// Stand-in for the outside library's Racelogic.Core.Extensions (not served by any registry).
// LocalisedString: the text of an enum value's LocalizableDescription (or Description) attribute;
// Compare: a three-way comparison of doubles within a tolerance.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Racelogic.Core
{
    public static class Extensions
    {
        /// <summary>The localised description of the value, in the current UI culture.</summary>
        public static string LocalisedString(this Enum value)
        {
            return LocalisedString(value, true);
        }

        /// <summary>
        /// The description of the value: translated into the current UI culture when <paramref name="localise"/>
        /// is true, otherwise the neutral (untranslated) text, which suits names stored in files and folder names.
        /// A value with no description attribute (or one that names no single member) gives its ToString().
        /// </summary>
        public static string LocalisedString(this Enum value, bool localise)
        {
            if (value == null)
            {
                return string.Empty;
            }

            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                return name;
            }

            if (field.GetCustomAttribute<LocalizableDescriptionAttribute>(false) is LocalizableDescriptionAttribute localizable)
            {
                return localizable.GetDescription(localise ? null : CultureInfo.InvariantCulture);
            }

            if (field.GetCustomAttribute<DescriptionAttribute>(false) is DescriptionAttribute description)
            {
                return description.Description;
            }

            return name;
        }

        /// <summary>
        /// Compares value with other: 0 when they differ by no more than <paramref name="tolerance"/>,
        /// otherwise -1 when value is the smaller and 1 when it is the bigger.
        /// </summary>
        public static int Compare(this double value, double other, double tolerance)
        {
            switch (Maths.Compare(value, other, tolerance))
            {
                case ValueIs.Equal:
                    return 0;
                case ValueIs.Less:
                    return -1;
                default:
                    return 1;
            }
        }
    }
}
