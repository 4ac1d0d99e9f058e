/*
 * A request with a title and message; the recipient's bool, given through Reply, is what the
 * sender reads from Response.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class ConfirmMessage : RequestMessage<bool>
    {
        public string Title { get; set; }
        public string Message { get; set; }

        public ConfirmMessage(string title, string message)
        {
            Title = title;
            Message = message;
        }
    }
}
