using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Carries a text for display to the user. The constructor is private, so Create is the only way to
/// build the message, and the text is not checked for null.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class InformationMessage
{
    /// <summary>
    /// Gets the <see cref="Information"/> value for the current message
    /// </summary>
    public readonly string Information;

    /// <summary>
    /// Initializes a new instance of the <see cref="InformationMessage"/> class.
    /// </summary>
    /// <param name="information">The information text.</param>
    private InformationMessage(string information)
    {
        this.Information = information;
    }

    /// <summary>
    /// Creates a new <see cref="InformationMessage"/> instance with the specified parameters.
    /// </summary>
    /// <param name="information">The information text.</param>
    /// <returns>A <see cref="InformationMessage"/> instance with the specified parameters.</returns>
    public static InformationMessage Create(string information) => new(information);
}
