/*
 * Zdr6020 data point kinds: Auto is the zero default, Snapshot is 1.
 */
namespace MappingTools.Core.Models;
public enum DataPointZdr6020Type
{
    Auto = 0,
    Snapshot = 1
}
