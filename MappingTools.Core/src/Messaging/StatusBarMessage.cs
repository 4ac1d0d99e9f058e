/*
 * Broadcasts a StatusBarMean, which holds three nullable geometry sums with their names and
 * visibility flags, plus an item count. Each mean is derived from its sum and the count whenever
 * it is read.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MappingTools.Core.Messaging
{
    public class StatusBarMessage: ValueChangedMessage<StatusBarMean>
    {
        public StatusBarMessage(StatusBarMean value) : base(value)
        {

        }
    }

    public class StatusBarMean
    {
        public double? GeoSum1 { get; set; }

        public bool ShowGeo1 { get; set; }

        public string GeoName1 { get; set; }

        /// <summary>
        /// Computed on every read as sum divided by ItemCount, with a null sum treated as 0. It
        /// returns 0 when ItemCount is zero or negative. For example, GeoSum1 of 12.5 with
        /// ItemCount 5 gives 2.5.
        /// </summary>
        public double GeoMean1
        {
            get
            {
                if (ItemCount > 0)
                {
                    return GeoSum1.GetValueOrDefault() / ItemCount;
                }
                return 0;
            }
        }

        public double? GeoSum2 { get; set; }

        public bool ShowGeo2 { get; set; }

        public string GeoName2 { get; set; }

        public double GeoMean2
        {
            get
            {
                if (ItemCount > 0)
                {
                    return GeoSum2.GetValueOrDefault() / ItemCount;
                }
                return 0;
            }
        }

        public double? GeoSum3 { get; set; }

        public bool ShowGeo3 { get; set; }

        public string GeoName3 { get; set; }

        public double GeoMean3
        {
            get
            {
                if (ItemCount > 0)
                {
                    return GeoSum3.GetValueOrDefault() / ItemCount;
                }
                return 0;
            }
        }

        public int ItemCount { get; set; }

        /// <summary>
        /// Starts with null sums, hidden geometries, empty names and a count of 0, so every mean
        /// reads 0 until the fields are set.
        /// </summary>
        public StatusBarMean()
        {
            GeoSum1 = null;
            ShowGeo1 = false;
            GeoName1 = string.Empty;

            GeoSum2 = null;
            ShowGeo2 = false;
            GeoName2 = string.Empty;

            GeoSum3 = null;
            ShowGeo3 = false;
            GeoName3 = string.Empty;

            ItemCount = 0;
        }
    }
}
