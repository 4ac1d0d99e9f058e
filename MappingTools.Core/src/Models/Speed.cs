/*
 * Pairs a SpeedUnit with a name, defaulting to KilometerPerHour and an empty string.
 */
namespace MappingTools.Core.Models;

public class Speed
{
    public Speed()
    {
        Unit = SpeedUnit.KilometerPerHour;
        Name = string.Empty;
    }

    public SpeedUnit Unit { get; set; }

    public string Name { get; set; }
}
