/*
 * Carries a single MapMeasurement as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementsMoveToMessage : ValueChangedMessage<MapMeasurement>
    {
        public MapMeasurementsMoveToMessage(MapMeasurement value) : base(value)
        {
        }
    }
}
