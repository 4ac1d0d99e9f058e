/*
 * Holds device and configuration details under a string key of at most 16 characters, the same
 * limit MeasurementSet places on its InfoID. Date is nullable and starts null, so a missing date
 * stays distinguishable from any real one.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class Info
{
    // Info key
    [Key]
    [Required]
    [MaxLength(16)]
    public string InfoID { get; set; }

    // Specific info
    public DateTime? Date { get; set; }
    public string Name { get; set; }

    // Device info
    [MaxLength(40)]
    public string DeviceFriendlyName { get; set; }

    [MaxLength(40)]
    public string DeviceVersion { get; set; }

    [MaxLength(40)]
    public string DeviceType { get; set; }

    [MaxLength(40)]
    public string Manufacturer { get; set; }

    [MaxLength(40)]
    public string Customer { get; set; }

    /// <summary>
    /// PxaModel, RixVersion and CMUVersion allow only 10 characters, a quarter of the 40 allowed
    /// for the other device texts, so longer values fail a MaxLength check.
    /// </summary>
    [MaxLength(10)]
    public string PxaModel { get; set; }

    [MaxLength(10)]
    public string RixVersion { get; set; }

    [MaxLength(10)]
    public string CMUVersion { get; set; }

    [MaxLength(40)]
    public string Standard { get; set; }

    // BinaryInfo
    public int SupportedGeometriesBinary { get; set; }

    public Info()
    {
        InfoID = String.Empty;
        Date = null;
        DeviceFriendlyName = String.Empty;
        DeviceVersion = String.Empty;
        DeviceType = string.Empty;
        Manufacturer = String.Empty;
        Customer = String.Empty;
        PxaModel = string.Empty;
        RixVersion = String.Empty;
        CMUVersion = String.Empty;
        Standard = String.Empty;
        SupportedGeometriesBinary = 0;
    }
}
