/*
 * A request with no parameters; the recipient replies with a string.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class SelectDatabaseMessage : RequestMessage<string>
    {
        public SelectDatabaseMessage() : base()
        {
        }
    }
}
