/*
 * A request with no parameters; the recipient supplies a bool through Reply.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class DiscardProfileChangesMessage : RequestMessage<bool>
    {
        public DiscardProfileChangesMessage()
        {
        }
    }
}
