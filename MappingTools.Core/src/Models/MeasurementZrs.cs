/*
 * Stores one measurement result with nullable readings and their ranges, GPS and climate fields, a
 * colour, and text fields describing the location, the marking material and a sign. Picture and
 * HasPicture raise PropertyChanged and stay linked through the Picture setter; everything else is
 * plain storage. ToEditDictionary hands out the editable text fields as name-value pairs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace MappingTools.Core.Models {

    /// <summary>
    /// Represents a singlen measurement result in a ZRS measurement set
    /// </summary>
    public class MeasurementZrs : ObservableObject {
        private bool _hasPicture;
        private string _picture;

        #region Properties ----------------

        public Guid MeasurementID { get; set; }
        public Guid? MeasurementSetID { get; set; }
        /// <summary>
        /// Each value has a nullable minimum and maximum beside it.
        /// </summary>
        public double? GeometryValue1 { get; set; }
        public double? GeometryValue1Min { get; set; }
        public double? GeometryValue1Max { get; set; }
        public double? GeometryValue2 { get; set; }
        public double? GeometryValue2Min { get; set; }
        public double? GeometryValue2Max { get; set; }
        public double? GeometryValue3 { get; set; }
        public double? GeometryValue3Min { get; set; }
        public double? GeometryValue3Max { get; set; }
        /// <summary>
        /// Color is plain text storage and is not included in ToEditDictionary.
        /// </summary>
        public string Color { get; set; }
        public int? MeasurementCount { get; set; }
        public string Serial { get; set; }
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
        /// <summary>
        /// Location through Format, plus Condition and SignCode below, make up the 16 edit
        /// dictionary entries; Serial, UserName and the GPS fields are left out.
        /// </summary>
        public string Location { get; set; }
        public string Street { get; set; }
        public string Position { get; set; }
        public string Section { get; set; }
        public string Direction { get; set; }
        public string Type { get; set; }
        public string MarkingMaterialManufacturer { get; set; }
        public string MarkingMaterialProduct { get; set; }
        public string MarkingMaterialCertificate { get; set; }
        public string MarkingMaterialNumber { get; set; }
        public string Remarks { get; set; }
        public string SignName { get; set; }
        public string OrderNumber { get; set; }
        public string Format { get; set; }

        public string Picture {
            get {
                return _picture;
            }
            set {
                // Returning on an equal value skips both the Picture event and the recomputation
                // of HasPicture.
                if (value == _picture) {
                    return;
                }

                _picture = value;
                OnPropertyChanged(nameof(Picture));
                // Whitespace-only text counts as no picture: " " gives false and "sign.png" gives
                // true.
                HasPicture = !string.IsNullOrWhiteSpace(_picture);
            }
        }

        public bool HasPicture {
            get {
                return _hasPicture;
            }
            set {
                // Because of this guard, two non-blank pictures set one after the other raise only
                // Picture events, not HasPicture.
                if (value == _hasPicture) {
                    return;
                }

                _hasPicture = value;
                OnPropertyChanged(nameof(HasPicture));
            }
        }

        /// <summary>
        /// These two are declared after the picture properties but are still copied by
        /// ToEditDictionary.
        /// </summary>
        public string Condition { get; set; }
        public string SignCode { get; set; }

        #endregion Properties ----------------

        /// <summary>
        /// Creates a new dictionary on each call, keyed by nameof, so the keys follow the property
        /// names and cannot collide. The values are the current strings, possibly null, boxed as
        /// object, and edits to the dictionary leave this object unchanged.
        /// </summary>
        public Dictionary<string, object> ToEditDictionary() {

            // Unlike the ZRM set, this has no Line entry and adds the sign-related fields instead.
            return new Dictionary<string, object> {
                {nameof(Location), Location },
                {nameof(Street), Street },
                {nameof(Position), Position },
                {nameof(Section), Section },
                {nameof(Direction), Direction },
                {nameof(Type), Type },
                {nameof(MarkingMaterialManufacturer), MarkingMaterialManufacturer },
                {nameof(MarkingMaterialProduct), MarkingMaterialProduct },
                {nameof(MarkingMaterialCertificate), MarkingMaterialCertificate },
                {nameof(MarkingMaterialNumber), MarkingMaterialNumber },
                {nameof(Remarks), Remarks },
                {nameof(SignName), SignName },
                {nameof(OrderNumber), OrderNumber },
                {nameof(Format), Format },
                {nameof(Condition), Condition },
                {nameof(SignCode), SignCode },
            };

        }
    }
}
