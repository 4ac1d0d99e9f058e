/*
 * Pairs a DecimalSeparatorUnit with a name, defaulting to Auto and an empty string.
 */
namespace MappingTools.Core.Models;

public class DecimalSeparator
{
    public DecimalSeparator()
    {
        Unit = DecimalSeparatorUnit.Auto;
        Name = string.Empty;
    }

    public DecimalSeparatorUnit Unit { get; set; }

    public string Name { get; set; }
}
