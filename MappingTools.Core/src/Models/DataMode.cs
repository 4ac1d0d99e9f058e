/*
 * Selects Zrm, Zrs or Zdr data, with None as the zero default.
 */
namespace MappingTools.Core.Models
{
    public enum DataMode
    {
        None = 0,
        Zrm = 1,
        Zrs = 2,
        Zdr = 3
    }
}
