/*
 * Carries a string as the value of a ValueChangedMessage, like the colour-setting message.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class ShowColorPickerMessage : ValueChangedMessage<string>
    {
        public ShowColorPickerMessage(string value) : base(value)
        {
        }
    }
}
