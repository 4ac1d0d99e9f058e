/*
 * Broadcasts a new list of ChartDataPoint items, along with a flag for whether the zoom should be
 * reset and an optional RLPassValue that stays null when absent.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Models;

namespace MappingTools.Core.Messaging
{
    public class ChartDataChangedMessage : ValueChangedMessage<List<ChartDataPoint>>
    {
        public bool ResetZoom { get; set; }
        public double? RLPassValue { get; set; }
            
        public ChartDataChangedMessage(List<ChartDataPoint> value, bool resetZoom, double? rlPassValue) : base(value)
        {
            ResetZoom = resetZoom;
            RLPassValue = rlPassValue;
        }
    }
}
