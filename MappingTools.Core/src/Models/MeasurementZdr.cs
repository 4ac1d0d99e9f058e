using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Xml.Serialization;

namespace MappingTools.Core.Models {
    /// <summary>
    /// Represents a singlen measurement result in a ZDR measurement set
    /// </summary>
    public class MeasurementZdr : ObservableObject {

        #region Properties ----------------

        /// <summary>
        /// The numbered position of the measurement
        /// </summary>
        public double? Position { get; set; }

        /// <summary>
        /// The date of the measurement result
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// The average retroreflection of the measurement
        /// </summary>
        public double? RL { get; set; }

        /// <summary>
        /// The minimum retroreflection of the measurement
        /// </summary>
        public double? RLMin { get; set; }

        /// <summary>
        /// The maximum retroreflection of the measurement
        /// </summary>
        public double? RLMax { get; set; }

        /// <summary>
        /// The standard deviation retroreflection of the measurement
        /// </summary>
        public double? RLStdDev { get; set; }

        /// <summary>
        /// The pass / fail calculation of the min retroreflection according to the sunset value in the settings
        /// </summary>
        public double? RLPass { get; set; }
        /// <summary>
        /// DC, Temperature and Humidity are nullable, like the other readings, so a missing value
        /// stays apart from zero.
        /// </summary>
        public int? DC { get; set; }
        public double? Temperature { get; set; }
        public double? Humidity { get; set; }

        /// <summary>
        /// The speed of the measurement
        /// </summary>
        public double? Speed { get; set; }
        /// <summary>
        /// The counts are plain integers and default to zero; only the header's counts are held
        /// here, not the files themselves.
        /// </summary>
        public int NumberOfImages { get; set; }
        public int NumberOfSpeechFiles { get; set; }
        /// <summary>
        /// Null until set; a measurement without GPS has no start or end point.
        /// </summary>
        public MeasurementZdrGps StartGps { get; set; }
        public MeasurementZdrGps EndGps { get; set; }
        /// <summary>
        /// These text fields start empty rather than null.
        /// </summary>
        public string Reference { get; set; } = string.Empty;
        public string Marker { get; set; } = string.Empty;
        public string StartPosition { get; set; } = string.Empty;
        public string EndPosition { get; set; } = string.Empty;
        /// <summary>
        /// The ZDR profile's colour for RL, set by the data view for the grid; null without RL.
        /// </summary>
        public string? Color { get; set; }

        #endregion Properties ----------------
    }

    /// <summary>
    /// Plain latitude and longitude pair; both are required by the constructor, so there is no
    /// parameterless form.
    /// </summary>
    public class MeasurementZdrGps {
        public double Lat { get; set; }
        public double Lng { get; set; }

        public MeasurementZdrGps(double lat, double lng) {
            Lat = lat;
            Lng = lng;
        }
    }
}
