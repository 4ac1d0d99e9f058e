/*
 * A request with no parameters whose recipient replies with one SelectedJob.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ExportReportGetSelectedJobMessage : RequestMessage<SelectedJob>
    {
        public ExportReportGetSelectedJobMessage() : base()
        {
        }
    }
}
