/*
 * A request with no parameters whose recipient replies with a list of SelectedJob items rather
 * than a single one.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ExportExcelGetSelectedJobsMessage : RequestMessage<List<SelectedJob>>
    {
        public ExportExcelGetSelectedJobsMessage()
        {
        }
    }
}
