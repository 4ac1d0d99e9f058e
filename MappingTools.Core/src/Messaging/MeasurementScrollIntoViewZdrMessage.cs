/*
 * Carries a single MeasurementZdr item as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class MeasurementScrollIntoViewZdrMessage : ValueChangedMessage<MeasurementZdr>
    {
        public MeasurementScrollIntoViewZdrMessage(MeasurementZdr value) : base(value)
        {
        }
    }
}
