/*
 * Pairs a DistanceUnit with a name, defaulting to Kilometer and an empty string.
 */
namespace MappingTools.Core.Models;

public class Distance
{
    public Distance()
    {
        Unit = DistanceUnit.Kilometer;
        Name = string.Empty;
    }

    public DistanceUnit Unit { get; set; }

    public string Name { get; set; }
}
