using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages
{
    /// <summary>
    /// Message requesting whether demo mode is enabled.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class RequestIsDemonEnabledMessage : RequestMessage<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestIsDemonEnabledMessage"/> class.
        /// </summary>
        private RequestIsDemonEnabledMessage()
        {
        }

        /// <summary>
        /// Creates a new <see cref="RequestIsDemonEnabledMessage"/> instance.
        /// </summary>
        /// <returns>A new <see cref="RequestIsDemonEnabledMessage"/> instance.</returns>
        public static RequestIsDemonEnabledMessage Create() => new();
    }
}
