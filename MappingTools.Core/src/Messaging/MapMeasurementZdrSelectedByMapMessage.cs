/*
 * Carries a nullable int rather than a Guid; null is a valid payload.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementZdrSelectedByMapMessage : ValueChangedMessage<int?>
    {
        public MapMeasurementZdrSelectedByMapMessage(int? value) : base(value)
        {
        }
    }
}
