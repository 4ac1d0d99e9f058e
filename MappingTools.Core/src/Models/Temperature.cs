/*
 * Pairs a TemperatureUnit with a name, defaulting to Celsius and an empty string.
 */
namespace MappingTools.Core.Models;

public class Temperature
{
    public Temperature()
    {
        Unit = TemperatureUnit.Celsius;
        Name = string.Empty;
    }
    
    public TemperatureUnit Unit { get; set; }

    public string Name { get; set; }
}
