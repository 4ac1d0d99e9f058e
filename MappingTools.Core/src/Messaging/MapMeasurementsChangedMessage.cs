/*
 * Carries a list of MapMeasurement items together with a ZoomToRect flag, both taken from the
 * constructor.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementsChangedMessage : ValueChangedMessage<List<MapMeasurement>>
    {
        public bool ZoomToRect { get; set; }

        public MapMeasurementsChangedMessage(List<MapMeasurement> value, bool zoomToRect) : base(value)
        {
            ZoomToRect = zoomToRect;
        }
    }
}
