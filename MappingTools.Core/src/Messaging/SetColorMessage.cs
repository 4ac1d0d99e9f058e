/*
 * Carries a string as the value of a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class SetColorMessage : ValueChangedMessage<string>
    {
        public SetColorMessage(string value) : base(value)
        {
        }
    }
}
