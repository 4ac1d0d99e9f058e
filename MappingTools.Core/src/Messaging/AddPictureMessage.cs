/*
 * A request whose recipient replies with a string; it carries no input.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class AddPictureMessage : RequestMessage<string>
    {
        public AddPictureMessage()
        {
        }
    }
}
