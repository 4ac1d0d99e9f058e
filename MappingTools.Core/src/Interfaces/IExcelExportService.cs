/*
 * Declares Excel export. Zrm and Zrs each have a settings get, default and save trio, plus an
 * export call that takes a mode, settings, flags for xlsx output, pictures and colours, and a file
 * name. Zdr export takes only the file name. Every export returns a bool paired with a string.
 */
using System;
using System.Threading.Tasks;
using MappingTools.Core.Models;

namespace MappingTools.Core.Interfaces
{
    public interface IExcelExportService
    {
        Task<ExcelExportSettings> GetSettingsZrmAsync();
        Task<ExcelExportSettings> GetSettingsZrmDefaultAsync();
        Task<bool> SaveSettingsZrmAsync(ExcelExportSettings settings);
        Task<Tuple<bool, string>> ExportZrmAsync(ExcelExportMode exportMode, ExcelExportSettings exportSettings, bool generateXlsx, bool insertPictures, bool useColors, string fileName);

        Task<ExcelExportSettings> GetSettingsZrsAsync();
        Task<ExcelExportSettings> GetSettingsZrsDefaultAsync();
        Task<bool> SaveSettingsZrsAsync(ExcelExportSettings settings);
        Task<Tuple<bool, string>> ExportZrsAsync(ExcelExportMode exportMode, ExcelExportSettings exportSettings, bool generateXlsx, bool insertPictures, bool useColors, string fileName);

        Task<Tuple<bool, string>> ExportZdrAsync(string fileName);
    }
}
