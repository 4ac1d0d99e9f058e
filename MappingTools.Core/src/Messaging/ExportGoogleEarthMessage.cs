/*
 * Carries an OpenDatabase and OpenJob pair as a Tuple value, the same shape as the Excel and
 * report export messages.
 */
using System;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ExportGoogleEarthMessage : ValueChangedMessage<Tuple<OpenDatabase, OpenJob>>
    {
        public ExportGoogleEarthMessage(Tuple<OpenDatabase, OpenJob> value) : base(value)
        {
        }
    }
}
