/*
 * Builds the option lists that the settings and export windows bind to, each entry pairing an enum
 * value with the text shown for it. Every method is static, keeps no state and creates a new list
 * with new entries on each call, so a window may change or sort its copy without touching what
 * another window receives.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;

namespace MappingTools.Helper
{
    /// <summary>
    /// The choices the settings and export windows offer, one entry per unit in its enum order.
    /// </summary>
    public static class UnitGenerator
    {
        /// <summary>
        /// The display names are literal strings with their unit symbols, not taken from the
        /// localized text resources, so they stay the same whatever language is chosen.
        /// </summary>
        public static List<Temperature> GetTemperatures()
        {
            return
            [
                new Temperature { Unit = TemperatureUnit.Celsius, Name = "Celsius (°C)" },
                new Temperature { Unit = TemperatureUnit.Fahrenheit, Name = "Fahrenheit (°F)" }
            ];
        }

        public static List<Distance> GetDistances()
        {
            return
            [
                new Distance { Unit = DistanceUnit.Kilometer, Name = "Kilometer (km)" },
                new Distance { Unit = DistanceUnit.Meter, Name = "Meter (m)" },
                new Distance { Unit = DistanceUnit.Miles, Name = "Miles (mi)" }
            ];
        }

        public static List<Speed> GetSpeeds()
        {
            return
            [
                new Speed { Unit = SpeedUnit.KilometerPerHour, Name = "km/h" },
                new Speed { Unit = SpeedUnit.MeterPerSecond, Name = "m/s" },
                new Speed { Unit = SpeedUnit.MilesPerHour, Name = "mph" }
            ];
        }

        /// <summary>
        /// Auto is offered as a third choice beside the two fixed characters; this list only names
        /// it and decides nothing about which separator it becomes.
        /// </summary>
        public static List<DecimalSeparator> GetDecimalSeparators()
        {
            return
            [
                new DecimalSeparator { Unit = DecimalSeparatorUnit.Dot, Name = "Dot (.)" },
                new DecimalSeparator { Unit = DecimalSeparatorUnit.Comma, Name = "Comma (,)" },
                new DecimalSeparator { Unit = DecimalSeparatorUnit.Auto, Name = "Automatic" }
            ];
        }

        public static List<PictureMode> GetPictureModes()
        {
            return
            [
                new PictureMode { Unit = KmlPictureMode.Tiny, Name = "Tiny" },
                new PictureMode { Unit = KmlPictureMode.Small, Name = "Small" },
                new PictureMode { Unit = KmlPictureMode.Big, Name = "Big" },
                new PictureMode { Unit = KmlPictureMode.Original, Name = "Original" }
            ];
        }

        /// <summary>
        /// The first two entries stay within one job and differ in which of its measurements are
        /// taken; the third reaches across every checked job.
        /// </summary>
        public static List<ExcelExportMode> GetExcelExportModes()
        {
            return
            [
                new ExcelExportMode { Unit = ExcelExportUnit.JobAll, Name = "All measurements of the job" },
                new ExcelExportMode { Unit = ExcelExportUnit.JobSelected, Name = "Selected measurements of the job" },
                new ExcelExportMode { Unit = ExcelExportUnit.JobsAll, Name = "All checked jobs" }
            ];
        }
    }
}
