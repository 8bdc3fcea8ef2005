using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Asks which host application is running. If no recipient replies, reading Response throws, so
/// callers should either check HasReceivedResponse or make sure a handler is registered.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class RequestHostApplicationTypeMessage : RequestMessage<HostApplicationType>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RequestHostApplicationTypeMessage"/> class.
    /// </summary>
    private RequestHostApplicationTypeMessage()
    {
    }

    /// <summary>
    /// Creates a new <see cref="RequestHostApplicationTypeMessage"/> instance.
    /// </summary>
    /// <returns>A new <see cref="RequestHostApplicationTypeMessage"/> instance.</returns>
    public static RequestHostApplicationTypeMessage Create() => new();
}
