using System;
using Racelogic.Core;
namespace ZenveTec.Settings
{
    /// <summary>
    /// This attribute defines the products that this mode is supported on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SupportedProductsAttribute : Attribute
    {
        /// <summary>
        /// The products that support this field. The array is stored as passed in, without a copy.
        /// </summary>
        public readonly ProductType[] SupportedProducts;

        public SupportedProductsAttribute(params ProductType[] supportedProducts)
        {
            SupportedProducts = supportedProducts;
        }
    }
}
