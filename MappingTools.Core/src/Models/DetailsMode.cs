/*
 * Details view modes numbered 1 to 8. Unlike DataMode, zero has no named member.
 */
using System.Text.Json.Serialization;

namespace MappingTools.Core.Models
{
    public enum DetailsMode
    {
        Value = 1,
        Detail = 2,
        Info = 3,
        Picture = 4,
        Profile = 5,
        Map = 6,
        Voice = 7,
        ZdrCommon = 8
    }
}
