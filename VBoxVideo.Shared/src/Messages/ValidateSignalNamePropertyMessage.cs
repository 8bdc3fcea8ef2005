using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

/// <summary>
/// Describes a message sent to validate the signal list entry name
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class ValidateSignalNamePropertyMessage : CollectionRequestMessage<string>
{
    /// <summary>
    /// Candidate name being validated. Each recipient may reply with a string, and all the replies
    /// are collected.
    /// </summary>
    public readonly string Name;

    /// <summary>
    /// Initializes a new instance of the <see cref="ValidateSignalNamePropertyMessage"/> class.
    /// </summary>
    private ValidateSignalNamePropertyMessage(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Creates a new <see cref="ValidateSignalNamePropertyMessage"/> instance
    /// </summary>
    /// <returns>A <see cref="ValidateSignalNamePropertyMessage"/> instance with the specified parameters.</returns>
    public static ValidateSignalNamePropertyMessage Create(string name) => new(name);
}
