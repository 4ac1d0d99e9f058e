/*
 * Carries a single MeasurementZrm item as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class MeasurementScrollIntoViewZrmMessage : ValueChangedMessage<MeasurementZrm>
    {
        public MeasurementScrollIntoViewZrmMessage(MeasurementZrm value) : base(value)
        {
        }
    }
}
