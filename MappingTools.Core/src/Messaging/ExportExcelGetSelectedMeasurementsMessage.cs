/*
 * A request answered with a Tuple that pairs one SelectedJob with a list of untyped objects.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ExportExcelGetSelectedMeasurementsMessage : RequestMessage<Tuple<SelectedJob, List<object>>>
    {
        public ExportExcelGetSelectedMeasurementsMessage() : base()
        {
        }
    }
}
