/*
 * Broadcasts a changed chart colour mode as a single bool value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class ChartColorModeChangedMessage : ValueChangedMessage<bool>
    {
        public ChartColorModeChangedMessage(bool value) : base(value)
        {
        }
    }
}
