/*
 * Carries one measurement's detail values for display: nullable fields plus a colour string and
 * two angle values. Only Picture and HasPicture raise PropertyChanged, each only on a real change,
 * and a change to Picture recomputes HasPicture from whether the new text is blank.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace MappingTools.Core.Models {

    /// <summary>
    /// The calculated detail measurement that is used to display the measurement results in the map and table
    /// </summary>
    public class MeasurementDetailZrs : ObservableObject {
        private bool _hasPicture;

        private string _picture;

        #region Properties ----------------

        public Guid MeasurementID { get; set; }
        public Guid? MeasurementSetID { get; set; }
        public double? GeometryValue1 { get; set; }
        public double? GeometryValue2 { get; set; }
        public double? GeometryValue3 { get; set; }
        public string Color { get; set; }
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
        public double? AirTemperature { get; set; }
        public bool? GeometryValue1Standard { get; set; }
        public bool? GeometryValue2Standard { get; set; }
        public bool? GeometryValue3Standard { get; set; }

        public string Picture {
            get {
                return _picture;
            }
            set {
                // Strings are compared by value, so assigning an equal path raises no events and
                // leaves HasPicture untouched.
                if (value == _picture) {
                    return;
                }

                _picture = value;
                OnPropertyChanged(nameof(Picture));
                // For example, setting "img.jpg" after null raises Picture and then HasPicture;
                // setting "" afterwards switches HasPicture back to false.
                HasPicture = !string.IsNullOrWhiteSpace(_picture);
            }
        }

        public bool HasPicture {
            get {
                return _hasPicture;
            }
            set {
                // Stops a duplicate HasPicture notification when a change to Picture keeps the
                // same blank or non-blank state.
                if (value == _hasPicture) {
                    return;
                }

                _hasPicture = value;
                OnPropertyChanged(nameof(HasPicture));
            }
        }

        /// <summary>
        /// Unlike Picture, these two angles have no change notification.
        /// </summary>
        public double? EntranceAngle { get; set; }
        public double? EntranceAngle2 { get; set; }

        #endregion Properties ----------------
    }
}
