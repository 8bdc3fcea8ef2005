/*
 * Messenger request with a nullable bool reply, so a responder can also answer null.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Diagnostics.CodeAnalysis;

namespace VBoxVideo.Shared.Messages;

[ExcludeFromCodeCoverage]
public class CheckIsGnssSourceMessage : RequestMessage<bool?>
{
    public CheckIsGnssSourceMessage() : base()
    {
    }
};
