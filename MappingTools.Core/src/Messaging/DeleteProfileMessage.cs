/*
 * A request with no parameters, answered by the recipient with a bool.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class DeleteProfileMessage : RequestMessage<bool>
    {
        public DeleteProfileMessage()
        {
        }
    }
}
