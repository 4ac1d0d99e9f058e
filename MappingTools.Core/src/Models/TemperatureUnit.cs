/*
 * Celsius or Fahrenheit, numbered 1 and 2, with no zero member.
 */
namespace MappingTools.Core.Models
{
    public enum TemperatureUnit
    {
        Celsius = 1,
        Fahrenheit = 2
    }
}
