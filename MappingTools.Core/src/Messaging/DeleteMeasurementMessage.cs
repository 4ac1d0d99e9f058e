/*
 * A request carrying a count of measurements; the recipient replies with a bool.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class DeleteMeasurementMessage : RequestMessage<bool>
    {
        public int Count { get; set; }

        public DeleteMeasurementMessage(int count)
        {
            Count = count;
        }
    }
}
