/*
 * Excel export scope starting at zero: a whole job, its selection, or all jobs.
 */
namespace MappingTools.Core.Models
{
    public enum ExcelExportUnit
    {
        JobAll = 0,
        JobSelected = 1,
        JobsAll = 2
    }
}
