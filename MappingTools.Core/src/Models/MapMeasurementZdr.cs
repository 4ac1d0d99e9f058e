/*
 * Holds one map entry: a position number, an optional value, display colours, and optional start,
 * end and info coordinates. Only IsSelected and ZIndex raise PropertyChanged, and only when the
 * new value differs, so bindings see changes to those two alone; the other properties are plain
 * storage.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models {
    public class MapMeasurementZdr : ObservableObject {

        #region Private Fields ----------------

        private bool _isSelected;
        private int _zIndex;

        #endregion Private Fields ----------------

        #region Properties ----------------

        public int Position { get; set; }

        public double? GeometryValue { get; set; }

        public string Color { get; set; }

        public string InfoColor { get; set; }

        public bool IsSelected {
            get {
                return _isSelected;
            }
            set {
                // An equal value returns early, so setting the same selection state again raises
                // no notification.
                if (value == _isSelected) {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public int ZIndex {
            get {
                return _zIndex;
            }
            set {
                if (value == _zIndex) {
                    return;
                }

                _zIndex = value;
                OnPropertyChanged(nameof(ZIndex));
            }
        }

        #endregion Properties ----------------

        #region Start, End and Infopoint Position

        public double? StartLong { get; set; }

        public double? StartLat { get; set; }

        public double? EndLong { get; set; }

        public double? EndLat { get; set; }

        public double? InfoLat { get; set; }

        public double? InfoLng { get; set; }

        #endregion Start, End and Infopoint Position

        #region Constructor ----------------

        /// <summary>
        /// Start and end coordinates begin at 0 while the info point begins as null, so a missing
        /// info point can be told apart from a zero one; InfoColor is not set here and stays null.
        /// </summary>
        public MapMeasurementZdr() {
            Position = 0;
            GeometryValue = null;
            Color = "#FFFFFF";
            IsSelected = false;
            StartLat = 0;
            StartLong = 0;
            EndLat = 0;
            EndLong = 0;
            InfoLat = null;
            InfoLng = null;
        }

        #endregion Constructor ----------------
    }
}
