/*
 * Carries a list of MapMeasurementZdr items together with a ZoomToRect flag, both taken from the
 * constructor.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class MapMeasurementsZdrChangedMessage : ValueChangedMessage<List<MapMeasurementZdr>>
    {
        public bool ZoomToRect { get; set; }

        public MapMeasurementsZdrChangedMessage(List<MapMeasurementZdr> value, bool zoomToRect) : base(value)
        {
            ZoomToRect = zoomToRect;
        }
    }
}
