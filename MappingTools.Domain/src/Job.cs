/*
 * Describes a planned job: a GUID key, a name of up to 40 characters, and an optional planned time
 * with GPS position and averaging settings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class Job
{
    [Key]
    [Required]
    public Guid JobId { get; set; }

    [MaxLength(40)]
    public string Name { get; set; }

    public DateTime? PlannedDateTime { get; set; }
    public double PlannedPositionGpsLong { get; set; }
    public double PlannedPositionGpsLat { get; set; }
    public bool PlannedIsAverage { get; set; }
    public int PlannedAverageCount { get; set; }

    /// <summary>
    /// Unlike Measurement and MeasurementSet, the key starts as Guid.Empty rather than a fresh
    /// GUID, so JobId stays empty until assigned.
    /// </summary>
    public Job()
    {
        JobId = Guid.Empty;
        Name = string.Empty;
        PlannedDateTime = null;
        PlannedPositionGpsLong = 0;
        PlannedPositionGpsLat = 0;
        PlannedIsAverage = false;
        PlannedAverageCount = 0;
    }
}
