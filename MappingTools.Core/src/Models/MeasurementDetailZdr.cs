using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace MappingTools.Core.Models {

    /// <summary>
    /// The calculated detail measurement that is used to display the measurement results in the map and table
    /// </summary>
    public class MeasurementDetailZdr : ObservableObject {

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
        /// DC, Temperature and Humidity are nullable; null means the reading was not given.
        /// </summary>
        public int? DC { get; set; }
        public double? Temperature { get; set; }
        public double? Humidity { get; set; }

        /// <summary>
        /// The speed of the measurement
        /// </summary>
        public double? Speed { get; set; }
        /// <summary>
        /// The counts are set on their own and are not kept in step with the Images and Speeches
        /// lists below.
        /// </summary>
        public int NumberOfImages { get; set; }
        public int NumberOfSpeechFiles { get; set; }
        /// <summary>
        /// Both lists start empty, never null, so callers can add to them without a null check.
        /// </summary>
        public List<string> Images { get; set; } = new List<string>();
        public List<string> Speeches { get; set; } = new List<string>();

        #endregion Properties ----------------

    }
}
