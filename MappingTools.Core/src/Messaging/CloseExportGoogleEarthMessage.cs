/*
 * A plain signal class with no payload and no base message type.
 */
namespace MappingTools.Core.Messaging
{
    public class CloseExportGoogleEarthMessage
    {
        public CloseExportGoogleEarthMessage()
        {
        }
    }
}
