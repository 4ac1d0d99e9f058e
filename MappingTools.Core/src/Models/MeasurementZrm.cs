/*
 * Stores one measurement result: nullable readings with a minimum and maximum for each value, GPS
 * and sensor fields, and free-text fields for location and materials. Picture and HasPicture raise
 * PropertyChanged and stay linked, because each change to Picture recomputes HasPicture.
 * ToEditDictionary hands out only the text description fields as name-value pairs, leaving out the
 * IDs, readings, GPS data and picture.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace MappingTools.Core.Models {

    /// <summary>
    /// Represents a singlen measurement result in a ZRM measurement set
    /// </summary>
    public class MeasurementZrm : ObservableObject {
        /// <summary>
        /// This backing field is written by the Picture setter, or directly through HasPicture.
        /// </summary>
        private bool _hasPicture;

        private string _picture;

        #region Properties ----------------

        public Guid MeasurementID { get; set; }

        public Guid? MeasurementSetID { get; set; }

        /// <summary>
        /// Each of the three values has a paired minimum and maximum, and a separate Standard flag
        /// further down; all are nullable, so absent readings stay null.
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

        public int? MeasurementCount { get; set; }

        public string Serial { get; set; }

        public DateTime? DateTime { get; set; }

        /// <summary>
        /// IsOnStandard is independent of the three per-value Standard flags; no code here derives
        /// one from the others.
        /// </summary>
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

        /// <summary>
        /// The text fields from Location down to Remarks are exactly the ones ToEditDictionary
        /// copies.
        /// </summary>
        public string Location { get; set; }

        public string Street { get; set; }

        public string Position { get; set; }

        public string Section { get; set; }

        public string Direction { get; set; }

        public string Line { get; set; }

        public string Type { get; set; }

        public string MarkingMaterialManufacturer { get; set; }

        public string MarkingMaterialProduct { get; set; }

        public string MarkingMaterialCertificate { get; set; }

        public string MarkingMaterialNumber { get; set; }

        public string GritMaterialBeads { get; set; }

        public string GritMaterialType { get; set; }

        public string GritMaterialMixture { get; set; }

        public string GritMaterialNumber { get; set; }

        public string GripMaterialManufacturer { get; set; }

        public string GripMaterialProduct { get; set; }

        public string GripMaterialType { get; set; }

        public string GripMaterialNumber { get; set; }

        public string Remarks { get; set; }

        public string Picture {
            get {
                return _picture;
            }
            set {
                // An equal value returns before any event, so HasPicture is not recomputed either.
                if (value == _picture) {
                    return;
                }

                _picture = value;
                OnPropertyChanged(nameof(Picture));
                // Null, empty and whitespace-only values give false; for example "  " sets
                // HasPicture to false while "p1.jpg" sets it to true.
                HasPicture = !string.IsNullOrWhiteSpace(_picture);
            }
        }

        public bool HasPicture {
            get {
                return _hasPicture;
            }
            set {
                if (value == _hasPicture) {
                    return;
                }

                _hasPicture = value;
                OnPropertyChanged(nameof(HasPicture));
            }
        }

        #endregion Properties ----------------

        /// <summary>
        /// Builds a new dictionary on each call with 20 entries, keyed by the property names
        /// through nameof, so renaming a property changes its key. The values are the current
        /// strings, null included, boxed as object, and changing the dictionary does not write back
        /// to this object. The keys are unique, so the collection initializer never meets a
        /// duplicate.
        /// </summary>
        public Dictionary<string, object> ToEditDictionary() {

            // The Grit and Grip groups add four entries each; Line is included here but has no
            // counterpart in the ZRS edit set.
            return new Dictionary<string, object> {
                {nameof(Location), Location },
                {nameof(Street), Street },
                {nameof(Position), Position },
                {nameof(Section), Section },
                {nameof(Direction), Direction },
                {nameof(Line), Line },
                {nameof(Type), Type },
                {nameof(MarkingMaterialManufacturer), MarkingMaterialManufacturer },
                {nameof(MarkingMaterialProduct), MarkingMaterialProduct },
                {nameof(MarkingMaterialCertificate), MarkingMaterialCertificate },
                {nameof(MarkingMaterialNumber), MarkingMaterialNumber },
                {nameof(GritMaterialBeads), GritMaterialBeads },
                {nameof(GritMaterialType), GritMaterialType },
                {nameof(GritMaterialMixture), GritMaterialMixture },
                {nameof(GritMaterialNumber), GritMaterialNumber },
                {nameof(GripMaterialManufacturer), GripMaterialManufacturer },
                {nameof(GripMaterialProduct), GripMaterialProduct },
                {nameof(GripMaterialType), GripMaterialType },
                {nameof(GripMaterialNumber), GripMaterialNumber },
                {nameof(Remarks), Remarks }
            };

        }

    }
}
