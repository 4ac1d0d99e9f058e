/*
 * Carries one measurement's detail values for display, all nullable except the ID. Only Picture
 * and HasPicture raise PropertyChanged. Setting Picture also recomputes HasPicture, so a binding
 * on HasPicture follows the picture without extra code; the other properties are plain storage and
 * send no notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace MappingTools.Core.Models {

    /// <summary>
    /// The calculated detail measurement that is used to display the measurement results in the map and table
    /// </summary>
    public class MeasurementDetailZrm : ObservableObject {
        private bool _hasPicture;

        private string _picture;

        #region Properties ----------------

        public Guid MeasurementID { get; set; }

        public Guid? MeasurementSetID { get; set; }

        public double? GeometryValue1 { get; set; }

        public double? GeometryValue2 { get; set; }

        public double? GeometryValue3 { get; set; }

        public int? MeasurementNumber { get; set; }

        public DateTime? DateTime { get; set; }

        public bool? IsOnStandard { get; set; }

        public string UserName { get; set; }

        public double? AirHumidity { get; set; }

        public double? GPSLong { get; set; }

        public double? GPSLat { get; set; }

        public double? GPSAltitude { get; set; }

        public double? GPSHdop { get; set; }

        public int? GPSSatCount { get; set; }

        public bool? GPSIsValid { get; set; }

        public double? InclinoX { get; set; }

        public double? InclinoY { get; set; }

        public double? CompassAzimut { get; set; }

        public double? AirTemperature { get; set; }

        public bool? GeometryValue1Standard { get; set; }

        public bool? GeometryValue2Standard { get; set; }

        public bool? GeometryValue3Standard { get; set; }

        public string Picture {
            get {
                return _picture;
            }
            set {
                // Equal strings return early, so neither Picture nor HasPicture raises a
                // notification when the same value is set again.
                if (value == _picture) {
                    return;
                }

                _picture = value;
                OnPropertyChanged(nameof(Picture));
                // Runs after the Picture notification. For example null, empty or "  " gives false
                // and any non-blank path gives true, and HasPicture only notifies if that result
                // differs from its current value.
                HasPicture = !string.IsNullOrWhiteSpace(_picture);
            }
        }

        public bool HasPicture {
            get {
                return _hasPicture;
            }
            set {
                // HasPicture can also be set directly; the next change to Picture overwrites that
                // value.
                if (value == _hasPicture) {
                    return;
                }

                _hasPicture = value;
                OnPropertyChanged(nameof(HasPicture));
            }
        }

        #endregion Properties ----------------
    }
}
