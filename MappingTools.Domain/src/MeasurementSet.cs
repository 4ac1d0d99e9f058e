/*
 * Groups measurements under a GUID key that each new instance generates. It has optional links to
 * a Job GUID and to an Info string key of up to 16 characters, plus two flags and the last
 * measurement number.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class MeasurementSet
{
    // MeasurementSet key
    [Key]
    [Required]
    public Guid MeasurementSetID { get; set; }

    public bool SaveToDB { get; set; }
    public bool IsCalibration { get; set; }
    public int LastMeasurementNumber { get; set; }

    public Guid? JobID { get; set; }

    [MaxLength(16)]
    public string InfoID { get; set; }

    public MeasurementSet()
    {
        MeasurementSetID = Guid.NewGuid();
        SaveToDB = false;
        IsCalibration = false;
        LastMeasurementNumber = 0;

        JobID = null;
        InfoID = String.Empty;
    }
}
