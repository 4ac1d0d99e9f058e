/*
 * Report export contract. Settings can be loaded, fetched as defaults or saved. ExportAsync takes
 * those settings plus per-export options and returns a success flag paired with a string.
 */
using MappingTools.Core.Models;

namespace MappingTools.Core.Interfaces
{
    public interface IReportExportService
    {
        Task<ReportExportSettings> GetSettingsAsync();
        Task<ReportExportSettings> GetSettingsDefaultAsync();
        Task<bool> SaveSettingsAsync(ReportExportSettings settings);

        Task<Tuple<bool, string>> ExportAsync(ReportExportSettings exportSettings, bool includeLogo, string logoFileName, bool filterValues, double filterValuesMin, double filterValuesMax, bool pageOrientationPortrait, bool includeDataTable, string mapFileName, string fileName);
    }
}
