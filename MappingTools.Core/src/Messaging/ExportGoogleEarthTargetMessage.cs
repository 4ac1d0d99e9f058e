/*
 * A request with no parameters; the recipient replies with a string.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class ExportGoogleEarthTargetMessage : RequestMessage<string>
    {
        public ExportGoogleEarthTargetMessage() : base()
        {
        }
    }
}
