using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Tells a recipient to close the view identified by Sender. The constructor is private, so the
/// message can only be built through Create.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class CloseViewRequestMessage
{
    /// <summary>
    /// Gets the <see cref="Sender"/> value for the current request
    /// </summary>
    public readonly object Sender;

    /// <summary>
    /// Initializes a new instance of the <see cref="CloseViewRequestMessage"/> class.
    /// </summary>
    /// <param name="sender">The message sender.</param>
    private CloseViewRequestMessage(object sender)
    {
        Sender = sender;
    }

    /// <summary>
    /// Creates a new <see cref="CloseViewRequestMessage"/> instance with the specified parameters.
    /// </summary>
    /// <param name="sender">The message sender.</param>
    /// <returns>A <see cref="CloseViewRequestMessage"/> instance with the specified parameters.</returns>
    public static CloseViewRequestMessage Create(object sender) => new(sender);
}
