/*
 * Broadcasts a chart measurement selection as a single int value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class ChartMeasurementSelectedMessage : ValueChangedMessage<int>
    {
        public ChartMeasurementSelectedMessage(int value) : base(value)
        {
        }
    }
}
