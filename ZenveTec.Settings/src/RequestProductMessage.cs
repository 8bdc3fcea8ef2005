using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ZenveTec.Settings
{
    /// <summary>
    /// A message class to override the default application setting,
    /// when app is first started before settings are loaded.
    /// </summary>
    public sealed class RequestProductMessage : RequestMessage<ProductType>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestProductMessage"/> class.
        /// used as a work around to load passing in HD1(app's default value) to CanSettings
        /// before settings have been loaded.
        /// </summary>
        private RequestProductMessage()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RequestProductMessage"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="RequestProductMessage"/> class.</returns>
        public static RequestProductMessage Create()
        {
            // A RequestMessage has no response until a recipient replies; reading Response when
            // nobody is registered fails in the toolkit, so a handler must be registered before
            // SelectedProduct is read.
            return new RequestProductMessage();
        }
    }
}
