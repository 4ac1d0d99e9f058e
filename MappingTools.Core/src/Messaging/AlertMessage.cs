/*
 * A request carrying a title and message text. A recipient answers with a bool through Reply, and
 * the sender reads it from Response.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class AlertMessage : RequestMessage<bool>
    {
        public string Title { get; set; }
        public string Message { get; set; }

        public AlertMessage(string title, string message)
        {
            Title = title;
            Message = message;
        }
    }
}
