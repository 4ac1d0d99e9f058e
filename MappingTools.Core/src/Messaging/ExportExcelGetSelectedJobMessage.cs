/*
 * A request with no parameters whose recipient replies with a single SelectedJob.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ExportExcelGetSelectedJobMessage : RequestMessage<SelectedJob>
    {
        public ExportExcelGetSelectedJobMessage() : base()
        {
        }
    }
}
