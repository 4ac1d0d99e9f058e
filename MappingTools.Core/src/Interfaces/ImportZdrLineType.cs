/*
 * Zdr import line types, numbered 1 to 3, with no zero member.
 */
namespace MappingTools.Core.Interfaces;
public enum ImportZdrLineType
{
    Line1 = 1,
    Line2 = 2,
    Line3 = 3
}
