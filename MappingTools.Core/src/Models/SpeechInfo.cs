/*
 * Holds a speech item's name, file name, path, full file name, number and selection flag. Strings
 * default to empty and the number to 0.
 */
namespace MappingTools.Core.Models;

public class SpeechInfo
{
    
    public SpeechInfo()
    {
        Name = string.Empty;
        FileName = string.Empty;
        Path = string.Empty;
        FullFileName = string.Empty;
        Number = 0;
        IsSelected = false;
    }

    public string Name { get; set; }

    public string FileName { get; set; }

    public string Path { get; set; }

    public string FullFileName { get; set; }

    public int Number { get; set; }

    public bool IsSelected { get; set; }
}
