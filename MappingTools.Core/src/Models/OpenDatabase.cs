/*
 * Represents one opened file and its jobs as a checkable, expandable tree. Only infoId, path,
 * filename, deviceType and openJobs go to JSON; the rest is runtime state, such as a temporary
 * folder for each instance. IsChecked pushes a definite state down to every job,
 * DetermineCheckState reads the jobs back as true, false or null, and CheckHasChanges combines the
 * jobs' flags into HasChanges.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace MappingTools.Core.Models {

    public class OpenDatabase : ObservableObject {

        #region Private Fields ----------------

        private bool? _isChecked;
        /// <summary>
        /// Set while IsChecked is being applied, so a nested set of IsChecked during the child
        /// updates returns at once instead of recursing.
        /// </summary>
        private bool _reentrancyCheck = false;
        private ObservableCollection<OpenJob> _openJobs;
        private bool _isExpanded;
        private bool _hasChanges;

        #endregion Private Fields ----------------

        #region Properties ----------------

        [JsonIgnore]
        public Guid TempId { get; set; }

        [JsonPropertyName("infoId")]
        public string InfoId { get; set; }

        [JsonPropertyName("path")]
        public string Path { get; set; }

        [JsonIgnore]
        public string TempPath { get; set; }

        [JsonPropertyName("filename")]
        public string Filename { get; set; }

        /// <summary>
        /// Empty unless both Path and Filename are non-blank, so a database with only a Path
        /// reports no file.
        /// </summary>
        [JsonIgnore]
        public string FullFilename {
            get {
                if (!string.IsNullOrWhiteSpace(Path) &&
                    !string.IsNullOrWhiteSpace(Filename)) {
                    return System.IO.Path.Combine(Path, Filename);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same rule as FullFilename but rooted in TempPath, which the constructor fills; unless
        /// TempPath is reassigned, Filename alone decides whether this is empty.
        /// </summary>
        [JsonIgnore]
        public string FullTempFilename {
            get {
                if (!string.IsNullOrWhiteSpace(TempPath) &&
                    !string.IsNullOrWhiteSpace(Filename)) {
                    return System.IO.Path.Combine(TempPath, Filename);
                }
                return string.Empty;
            }
        }

        [JsonIgnore]
        public bool? IsChecked {
            get {
                return _isChecked;
            }
            set {
                if (value == _isChecked) {
                    return;
                }
                if (_reentrancyCheck) {
                    return;
                }

                _reentrancyCheck = true;
                // The value is stored before the children are updated, so UpdateChildrenCheckState
                // reads the new state.
                _isChecked = value;
                UpdateCheckState();

                OnPropertyChanged(nameof(IsChecked));
                _reentrancyCheck = false;
            }
        }

        [JsonIgnore]
        public bool IsExpanded {
            get {
                return _isExpanded;
            }
            set {
                if (value == _isExpanded) {
                    return;
                }

                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        [JsonIgnore]
        public bool HasChanges {
            get {
                return _hasChanges;
            }
            set {
                if (value == _hasChanges) {
                    return;
                }

                _hasChanges = value;
                OnPropertyChanged(nameof(HasChanges));
            }
        }

        [JsonIgnore]
        public bool HasBeenCopied { get; set; }

        [JsonPropertyName("deviceType")]
        public string DeviceType { get; set; }

        [JsonPropertyName("openJobs")]
        public ObservableCollection<OpenJob> OpenJobs { get; set; }

        #endregion Properties ----------------

        #region Private methods ----------------

        private void UpdateCheckState() {
            if (OpenJobs.Count == 0) {
                return;
            }
            UpdateChildrenCheckState();
        }

        private void UpdateChildrenCheckState() {
            foreach (var job in OpenJobs) {
                // A null parent state, the mixed case, leaves each job's check state untouched;
                // only true or false is copied down.
                if (IsChecked.HasValue) {
                    job.IsChecked = IsChecked;
                }
            }
        }

        /// <summary>
        /// Counts the jobs that are exactly true and exactly false; a null child counts as neither,
        /// so any null or any mix gives null. With no jobs, the first test compares 0 with 0 and
        /// returns true.
        /// </summary>
        public bool? DetermineCheckState() {
            if (OpenJobs.Count(x => x.IsChecked == true) == OpenJobs.Count) {
                return true;
            }
            if (OpenJobs.Count(x => x.IsChecked == false) == OpenJobs.Count) {
                return false;
            }
            return null;
        }

        public OpenDatabase() {
            InfoId = string.Empty;
            Path = string.Empty;
            Filename = string.Empty;
            DeviceType = string.Empty;
            OpenJobs = new ObservableCollection<OpenJob>();
            IsExpanded = false;
            HasChanges = false;
            TempId = Guid.NewGuid();
            // A new Guid for each instance gives each object its own folder under the system temp
            // path. TempId and TempPath are not serialized, so a deserialized object gets a new
            // folder.
            TempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MappingTools", TempId.ToString());
            HasBeenCopied = false;
        }

        #endregion Private methods ----------------

        /// <summary>
        /// Sets HasChanges to true if any job reports changes, stopping at the first one, and to
        /// false otherwise, including when there are no jobs.
        /// </summary>
        public void CheckHasChanges() {

            var result = false;
            foreach (var job in OpenJobs) {
                if (job.HasChanges) {
                    result = true;
                    break;
                }
            }
            HasChanges = result;

        }
    }
}
