using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Describes a message sent to validate the signal list entry name
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class VerifyIsSignalNameOkRequestMessage : CollectionRequestMessage<IReadOnlyList<(bool isValid, string name)>>
{
    /// <summary>
    /// Gets the message parameter
    /// </summary>
    public object SignalReference { get; }

    /// <summary>
    /// Proposed name for the signal in SignalReference. Each recipient replies with a list of
    /// validity and name pairs, so the sender has to combine several lists.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="VerifyIsSignalNameOkRequestMessage"/> class.
    /// </summary>
    private VerifyIsSignalNameOkRequestMessage(object signalReference, string name)
    {
        SignalReference = signalReference;
        Name = name;
    }

    /// <summary>
    /// Creates a new <see cref="VerifyIsSignalNameOkRequestMessage"/> instance
    /// </summary>
    /// <param name="signalReference">The signal being checked.</param>
    /// <param name="name">The name to verify.</param>
    /// <returns>A <see cref="VerifyIsSignalNameOkRequestMessage"/> instance with the specified parameters.</returns>
    public static VerifyIsSignalNameOkRequestMessage Create(object signalReference, string name) => new(signalReference, name);
}
