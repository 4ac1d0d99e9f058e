/*
 * Speed units of km/h, m/s and mph, numbered 1 to 3.
 */
namespace MappingTools.Core.Models
{
    public enum SpeedUnit
    {
        KilometerPerHour = 1,
        MeterPerSecond = 2,
        MilesPerHour = 3
    }
}
