/*
 * Carries a nullable Guid, so null can be sent as the value.
 */
using System;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementSelectedByDataMessage : ValueChangedMessage<Guid?>
    {
        public MapMeasurementSelectedByDataMessage(Guid? value) : base(value)
        {
        }
    }
}
