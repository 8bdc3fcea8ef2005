using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Asks whether a scene is loading. Reading Response before any recipient replies throws, so a
/// handler must be registered before sending.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class IsLoadingSceneRequestMessage : RequestMessage<bool>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IsLoadingSceneRequestMessage"/> class.
    /// </summary>
    private IsLoadingSceneRequestMessage()
    {
    }

    /// <summary>
    /// Creates a new <see cref="IsLoadingSceneRequestMessage"/> instance.
    /// </summary>
    /// <returns>A new <see cref="IsLoadingSceneRequestMessage"/> instance.</returns>
    public static IsLoadingSceneRequestMessage Create() => new();
}
