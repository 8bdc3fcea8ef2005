using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenveTec.Settings
{
    /// <summary>
    /// A message to tell subscribers that the ProductType in HD has changed.
    /// </summary>
    public sealed class ProductTypeChangedMessage : ValueChangedMessage<ProductType>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductTypeChangedMessage"/> class.
        /// </summary>
        /// <param name="newProductType">The new product type that has been set.</param>
        private ProductTypeChangedMessage(ProductType newProductType)
            : base(newProductType)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ProductTypeChangedMessage"/> class.
        /// </summary>
        /// <param name="newProductType">The new product type that has been set.</param>
        /// <returns>A new instance of the <see cref="ProductTypeChangedMessage"/> class.</returns>
        public static ProductTypeChangedMessage Create(ProductType newProductType)
        {
            // Create is the only way to build this message; the new product type travels as the
            // message value, so recipients read it from Value rather than querying the sender.
            return new ProductTypeChangedMessage(newProductType);
        }
    }
}
