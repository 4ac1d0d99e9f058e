/*
 * A signal class with no payload; its type is the whole message.
 */
namespace MappingTools.Core.Messaging
{
    public class ExportMapAsImageMessage
    {
        public ExportMapAsImageMessage()
        {
        }
    }
}
