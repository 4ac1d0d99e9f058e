/*
 * A plain class that carries only the ZoomToRect flag and has no base message type.
 */
namespace MappingTools.Core.Messaging
{
    public class MapMeasurementsLoadedMessage
    {
        public bool ZoomToRect { get; set; }

        public MapMeasurementsLoadedMessage(bool zoomToRect)
        {
            ZoomToRect = zoomToRect;
        }
    }
}
