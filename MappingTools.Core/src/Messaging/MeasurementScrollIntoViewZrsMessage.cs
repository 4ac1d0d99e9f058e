/*
 * Carries a single MeasurementZrs item as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class MeasurementScrollIntoViewZrsMessage : ValueChangedMessage<MeasurementZrs>
    {
        public MeasurementScrollIntoViewZrsMessage(MeasurementZrs value) : base(value)
        {
        }
    }
}
