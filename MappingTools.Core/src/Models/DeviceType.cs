/*
 * Device models numbered 1 to 4, with Unkown as the zero default.
 */
using System.Text.Json.Serialization;

namespace MappingTools.Core.Models
{
    public enum DeviceType
    {
        Unkown = 0,
        Zdr6020 = 1,
        Zrm6014 = 2,
        Zrs6060 = 3,
        Zrp6030 = 4
    }
}
