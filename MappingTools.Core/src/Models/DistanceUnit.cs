/*
 * Distance units Kilometer, Meter and Miles, numbered 1 to 3, with no zero.
 */
namespace MappingTools.Core.Models
{
    public enum DistanceUnit
    {
        Kilometer = 1,
        Meter = 2,
        Miles = 3,
    }
}
