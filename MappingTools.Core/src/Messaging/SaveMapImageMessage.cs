/*
 * A request carrying a target file name; the recipient answers with a bool.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class SaveMapImageMessage : RequestMessage<bool>
    {
        public string TargetFileName { get; set; }

        public SaveMapImageMessage(string targetFileName)
        {
            TargetFileName = targetFileName;
        }
    }
}
