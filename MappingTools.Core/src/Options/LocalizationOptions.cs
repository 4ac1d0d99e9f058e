/*
 * Holds culture settings; GetLanguages splits the comma-separated Languages string into a list
 * without trimming.
 */
namespace MappingTools.Core.Options;

public class LocalizationOptions
{
    public string DefaultCulture { get; set; }

    public string Languages { get; set; }

    public List<string> GetLanguages()
    {
        return Languages.Split(",").ToList();
    }
}
