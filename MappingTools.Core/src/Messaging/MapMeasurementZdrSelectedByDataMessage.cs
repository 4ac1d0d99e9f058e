/*
 * Carries a nullable int rather than a Guid; null is a valid payload.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementZdrSelectedByDataMessage : ValueChangedMessage<int?>
    {
        public MapMeasurementZdrSelectedByDataMessage(int? value) : base(value)
        {
        }
    }
}
