/*
 * Carries a Tuple of an OpenDatabase and an OpenJob as its value.
 */
using System;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging;

public class ExportReportMessage : ValueChangedMessage<Tuple<OpenDatabase, OpenJob>>
{
    public ExportReportMessage(Tuple<OpenDatabase, OpenJob> value) : base(value)
    {
    }
}
