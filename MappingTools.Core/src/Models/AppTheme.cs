/*
 * Light or Dark theme. Values start at 1, so zero has no name.
 */
using System.Text.Json.Serialization;

namespace MappingTools.Core.Models
{
    public enum AppTheme
    {
        Light = 1,
        Dark = 2
    }
}
