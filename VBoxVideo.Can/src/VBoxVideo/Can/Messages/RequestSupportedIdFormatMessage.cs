/*
 * A request message whose reply pairs a RecordId with a list of IdFormatType values; it can only
 * be created through Create, because its constructor is private.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Racelogic.DataSource.CanFd;
using Racelogic.FileRoutines.RacelogicDataFile.VbbFile;

namespace VBoxVideo.Can.Messages;

public class RequestSupportedIdFormatMessage
    : RequestMessage<(RecordId type, List<IdFormatType> formats)>
{
    private RequestSupportedIdFormatMessage()
    {
    }

    public static RequestSupportedIdFormatMessage Create()
    {
        return new RequestSupportedIdFormatMessage();
    }
}
