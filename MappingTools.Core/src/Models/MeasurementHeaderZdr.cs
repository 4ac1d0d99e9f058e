/*
 * Holds a measurement set's header as plain properties with no change notifications, although the
 * type derives from ObservableObject. SerialNumber, DeviceName, Name, Region and Street start as
 * null while the other text fields start empty, and Direction, Interval and PositionOffset start
 * at false and 0.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;


namespace MappingTools.Core.Models {
    /// <summary>
    /// Represents all informations that is stored in the measurements header 
    /// </summary>
    public class MeasurementHeaderZdr : ObservableObject {

        #region Properties ----------------

        public string SerialNumber { get; set; }

        public string DeviceName { get; set; }

        public DateTime DateValue { get; set; }

        public string Name { get; set; }

        public string Region { get; set; }

        public string Street { get; set; }

        /// <summary>
        /// From here on, text fields default to an empty string, so code reading them can skip null
        /// checks; the five text fields above cannot rely on that.
        /// </summary>
        public string Line { get; set; } = string.Empty;

        public string Side { get; set; } = string.Empty;

        public string Comment { get; set; } = string.Empty;

        public string Driver { get; set; }  = string.Empty;

        public string OrderDate { get; set; }= string.Empty;

        public string ClientName { get; set; }= string.Empty;

        public string OrderID { get; set; }  = string.Empty;

        public string MarkingPreSettings { get; set; } = string.Empty;

        public string RetroGrabberVersion { get; set; } = string.Empty;

        public string MKFirmware { get; set; } = string.Empty;

        public string GPSModule { get; set; }= string.Empty;

        public string DeviceVersion { get; set; } = string.Empty;

        public bool Direction { get; set; }

        public double Interval { get; set; }

        public int PositionOffset { get; set; }

        #endregion Properties ----------------
    }
}
