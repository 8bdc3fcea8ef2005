using CommunityToolkit.Mvvm.Messaging.Messages;
using Racelogic.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages
{
    /// <summary>
    /// Message requesting whether a specific registered function is available.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class RegisteredFunctionCheckRequestMessage : RequestMessage<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegisteredFunctionCheckRequestMessage"/> class.
        /// </summary>
        /// <param name="function">The function to check.</param>
        private RegisteredFunctionCheckRequestMessage(RegisteredFunction function)
        {
            // Stored as given, so a recipient answers for exactly this function. Reading Response
            // with no reply throws, so a permission handler must be registered before the check is
            // sent.
            Function = function;
        }

        /// <summary>
        /// Creates a new <see cref="RegisteredFunctionCheckRequestMessage"/> instance with the specified parameters.
        /// </summary>
        /// <param name="function">The function to check.</param>
        /// <returns>A <see cref="RegisteredFunctionCheckRequestMessage"/> instance with the specified parameters.</returns>
        public static RegisteredFunctionCheckRequestMessage Create(RegisteredFunction function) => new(function);

        public RegisteredFunction Function { get; }
    }
}
