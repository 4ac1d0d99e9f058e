/*
 * Decimal separator choice of Dot, Comma or Auto, numbered 1 to 3.
 */
namespace MappingTools.Core.Models
{
    public enum DecimalSeparatorUnit
    {
        Dot = 1,
        Comma = 2,
        Auto = 3
    }
}
