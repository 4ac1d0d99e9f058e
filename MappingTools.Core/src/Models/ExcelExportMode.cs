/*
 * Pairs an ExcelExportUnit with a name, defaulting to JobAll and an empty string.
 */
namespace MappingTools.Core.Models;

public class ExcelExportMode
{
    public ExcelExportMode()
    {
        Unit = ExcelExportUnit.JobAll;
        Name = string.Empty;
    }

    public ExcelExportUnit Unit { get; set; }

    public string Name { get; set; }
}
