using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Reports that the mouse was pressed on a contained element, identified by Sender. The constructor
/// is private, so Create is the only way to build it, and a null sender is accepted.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class MouseDownOnContainedElementMessage
{
    /// <summary>
    /// Gets the <see cref="Sender"/> value for the current request
    /// </summary>
    public readonly object Sender;

    /// <summary>
    /// Initializes a new instance of the <see cref="MouseDownOnContainedElementMessage"/> class.
    /// </summary>
    /// <param name="sender">The message sender.</param>
    private MouseDownOnContainedElementMessage(object sender)
    {
        Sender = sender;
    }

    /// <summary>
    /// Creates a new <see cref="MouseDownOnContainedElementMessage"/> instance with the specified parameters.
    /// </summary>
    /// <param name="sender">The message sender.</param>
    /// <returns>A <see cref="MouseDownOnContainedElementMessage"/> instance with the specified parameters.</returns>
    public static MouseDownOnContainedElementMessage Create(object sender) => new(sender);
}
