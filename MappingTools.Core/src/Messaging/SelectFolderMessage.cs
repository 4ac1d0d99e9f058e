/*
 * A request carrying LastFolder from the constructor and answered with a string reply.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class SelectFolderMessage : RequestMessage<string>
    {
        public string LastFolder { get; set; }
        public SelectFolderMessage(string lastFolder) : base()
        {
            LastFolder = lastFolder;
        }
    }
}
