using System;
using System.Linq;
using System.Reflection;
using Racelogic.Core;
namespace ZenveTec.Settings
{
    /// <summary>
    /// Extension methods that allow us to use rich attributes with Enums to restrict the set of enum values
    /// that are applicable to a particular product (VBOX II, VBOX 3i, VBOX HD etc.)
    /// </summary>
    public static class EnumExtensionMethods
    {
        /// <summary>
        /// Returns false for values with no SupportedProducts attribute, so unmarked values count
        /// as supported nowhere.
        /// </summary>
        public static bool IsEnumSupported<T>(this T mode, ProductType selectedProduct) where T : Enum
        {
            var supportedProductsAttribute = mode.GetAttributes();
            if (supportedProductsAttribute == null)
            {
                return false;
            }
            return supportedProductsAttribute.SupportedProducts.Contains(selectedProduct);
        }

        /// <summary>
        /// Looks up the member by the name ToString gives. A combined flags value or an undefined
        /// value has no matching member and returns null.
        /// </summary>
        private static SupportedProductsAttribute GetAttributes<T>(this T mode)
        {
            var type = typeof(T);
            var memInfo = type.GetMember(mode.ToString());
            if (memInfo.Length > 0)
            {
                if (Attribute.GetCustomAttribute(memInfo[0], typeof(SupportedProductsAttribute)) is SupportedProductsAttribute attrs)
                {
                    return attrs;
                }
            }

            return null;
        }
    }

}
