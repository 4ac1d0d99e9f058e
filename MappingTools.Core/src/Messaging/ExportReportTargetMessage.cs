/*
 * A request with no parameters, answered with a string reply.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging;

public class ExportReportTargetMessage : RequestMessage<string>
{
    public ExportReportTargetMessage()
    {
    }
}
