/*
 * Carries a nullable Guid value; null is a valid payload.
 */
using System;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementSelectedByMapMessage : ValueChangedMessage<Guid?>
    {
        public MapMeasurementSelectedByMapMessage(Guid? value) : base(value)
        {
        }
    }
}
