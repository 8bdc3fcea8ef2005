namespace ZenveTec.Messages
{
    /// <summary>
    /// Represents a message used to notify of a request to change products.
    /// </summary>
    public sealed class ProductChangeRequestMessage
    {
        /// <summary>
        /// The constructor is private, so Create is the only way to get an instance.
        /// </summary>
        private ProductChangeRequestMessage() { }

        /// <summary>
        /// Generates a new instance of a <see cref="ProductChangeRequestMessage"/>.
        /// </summary>
        /// <returns>A new instance of a <see cref="ProductChangeRequestMessage"/>.</returns>
        public static ProductChangeRequestMessage Create() => new ProductChangeRequestMessage();
    }
}
