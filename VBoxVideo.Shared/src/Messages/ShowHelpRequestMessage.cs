using System;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Help request identified by a content id. The id must not be null, but an empty string is still
/// accepted.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class ShowHelpRequestMessage
{
    /// <summary>
    /// Gets the <see cref="ContentId"/> value for the current request
    /// </summary>
    public readonly string ContentId;

    /// <summary>
    /// Initializes a new instance of the <see cref="ShowHelpRequestMessage"/> class.
    /// </summary>
    /// <param name="contentId">The help content identifier.</param>
    private ShowHelpRequestMessage(string contentId)
    {
        // Rejects null here so recipients can use ContentId without checking it.
        ContentId = contentId ?? throw new ArgumentNullException(nameof(contentId));
    }

    /// <summary>
    /// Creates a new <see cref="ShowHelpRequestMessage"/> instance with the specified parameters.
    /// </summary>
    /// <param name="contentId">The help content identifier.</param>
    /// <returns>A <see cref="ShowHelpRequestMessage"/> instance with the specified parameters.</returns>
    public static ShowHelpRequestMessage Create(string contentId) => new(contentId);
}
