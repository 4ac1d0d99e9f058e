/*
 * Declares a Zdr import that takes a file name and a decimal separator setting. It returns an
 * ImportZdrResult holding an overall success flag, an error message and a list of ImportZdrLine
 * entries, each with its own type, flag, message and file name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MappingTools.Core.Models;

namespace MappingTools.Core.Interfaces;

public class ImportZdrResult
{
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
    public List<ImportZdrLine> Lines { get; set; }

    /// <summary>
    /// A new result starts as failed, with no message and an empty list ready for lines.
    /// </summary>
    public ImportZdrResult()
    {
        Lines = new List<ImportZdrLine>();

        Success = false;
        ErrorMessage = null;
    }
}

public class ImportZdrLine
{
    public ImportZdrLineType LineType { get; set; }
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
    public string Filename { get; set; }
}

public interface IImportZdrService
{
    Task<ImportZdrResult> ImportZdrAsync(string filename, DecimalSeparatorUnit decimalSeparatorUnit);
}
