/*
 * Holds one key, name and value triple, all starting as empty strings so none is null after
 * construction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MappingTools.Core.Properties;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Core.Models {

    public class MeasurementInfo {
        #region Properties ----------------

        public string Key { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The 40-character limit applies only when DataAnnotations validation runs; the error text
        /// comes from the Errors resources.
        /// </summary>
        [StringLength(40, ErrorMessageResourceType = typeof(Errors), ErrorMessageResourceName = nameof(Errors.Err_MaxLength_40))]
        public string Value { get; set; }

        #endregion Properties ----------------

        #region Constructor ----------------

        public MeasurementInfo() {
            Key = string.Empty;
            Name = string.Empty;
            Value = string.Empty;
        }

        #endregion Constructor ----------------
    }
}
