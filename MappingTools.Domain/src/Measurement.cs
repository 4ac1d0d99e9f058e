/*
 * Records one measurement: a GUID key, an optional measurement set GUID with a number inside that
 * set, and nullable environment, GPS, tilt, compass, color-coordinate and angle readings. Nullable
 * types let a reading that was never taken stay null instead of reading as zero.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class Measurement
{
    // Measurement key
    [Key]
    [Required]
    public Guid MeasurementID { get; set; }

    /// <summary>
    /// Nullable, so a measurement can exist without a set; its type matches
    /// MeasurementSet.MeasurementSetID.
    /// </summary>
    public Guid? MeasurementSetID { get; set; }
    public int MeasurementNumber { get; set; }

    // General info
    public DateTime? DateTime { get; set; }

    public bool IsOnStandard { get; set; }

    [MaxLength(100)]
    public string UserName { get; set; }

    [MaxLength(100)]
    public string Error { get; set; }

    public double? CmuTemperature { get; set; }
    public double? AirHumidity { get; set; }
    public double? GroundTemp { get; set; }

    // GPS
    public double? GPSLong { get; set; }
    public double? GPSLat { get; set; }
    public double? GPSAltitude { get; set; }
    public double? GPSHdop { get; set; }
    public int? GPSSatCount { get; set; }
    /// <summary>
    /// This flag is independent of the nullable coordinates, so it can be false while GPSLong and
    /// GPSLat hold values.
    /// </summary>
    public bool GPSIsValid { get; set; }

    // Inclino/Compass
    public double? InclinoX { get; set; }
    public double? InclinoY { get; set; }
    public double? CompassAzimut { get; set; }

    // Colors
    [MaxLength(100)]
    public string Color { get; set; }

    public double? AirTemperature { get; set; }
    public string Picture { get; set; }

    public double? EntranceAngle { get; set; }

    // for RIX3
    public double? ColorCoordinateX { get; set; }
    public double? ColorCoordinateY { get; set; }
    public double? EntranceAngle2 { get; set; }

    public Measurement()
    {
        // Each new instance gets its own random GUID, so two measurements built with this
        // constructor do not share a key unless one is overwritten.
        MeasurementID = Guid.NewGuid();
        MeasurementSetID = null;
        MeasurementNumber = 0;
        DateTime = null;
        IsOnStandard = false;
        UserName = String.Empty;
        Error = String.Empty;
        GPSLong = null;
        GPSLat = null;
        GPSAltitude = null;
        GPSHdop = null;
        GPSSatCount = null;
        GPSIsValid = false;
        Color = String.Empty;
        Picture = String.Empty;
    }
}
