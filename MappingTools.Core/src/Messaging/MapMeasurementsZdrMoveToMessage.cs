/*
 * Carries a single MapMeasurementZdr item as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementsZdrMoveToMessage : ValueChangedMessage<MapMeasurementZdr>
    {
        public MapMeasurementsZdrMoveToMessage(MapMeasurementZdr value) : base(value)
        {
        }
    }
}
