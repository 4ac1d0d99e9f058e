/*
 * Holds one numeric value with its offset and three status flags, linked through MeasurementID to
 * a measurement's GUID. The constructor leaves GeometryID at 0 and MeasurementID at Guid.Empty, so
 * both keep those values until assigned.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class Geometry
{
    [Key]
    [Required]
    public int GeometryID { get; set; }
    [Required]
    public Guid MeasurementID { get; set; }
    public double Value { get; set; }
    public double Offset { get; set; }
    public bool Overflow { get; set; }
    public bool Valid { get; set; }
    public bool CalibSecondStd { get; set; }

    public Geometry()
    {
        GeometryID = 0;
        MeasurementID = Guid.Empty;
        Value = 0;
        Offset = 0;
        Overflow = false;
        Valid = false;
        CalibSecondStd = false;
    }
}
