/*
 * Describes a geometry by display name, unit and upper value limit, keyed by an integer GeometryID
 * of the same name and type Geometry uses. Every field starts at zero or an empty string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class GeometryInfo
{
    // Geometry key
    [Key]
    [Required]
    public int GeometryID { get; set; }

    // Values
    [MaxLength(40)]
    public string Friendlyname { get; set; }

    public double ValueUpperLimit { get; set; }

    [MaxLength(40)]
    public string ValueUnit { get; set; }

    public int G { get; set; }
    public int I { get; set; }
    public int C { get; set; }

    public GeometryInfo()
    {
        GeometryID = 0;
        Friendlyname = String.Empty;
        ValueUpperLimit = 0;
        ValueUnit = String.Empty;
        G = 0;
        I = 0;
        C = 0;
    }
}
