/*
 * Holds descriptive text about a measurement set: location, marking, grit and grip material, and
 * event details such as remarks, barcode, RFID and sign codes. Every string except Pictures is
 * capped at 40 characters. The constructor leaves no property null, so code reading any field can
 * skip null checks on a freshly built instance.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class MeasurementSetInfo
{
    // MeasurementSetInfo key
    [Key]
    [Required]
    public Guid MeasurementSetInfoID { get; set; }

    // Foreign key to Measurement Set
    [Required]
    public Guid MeasurementSetID { get; set; }

    // Variables
    [MaxLength(40)]
    public string Location { get; set; }

    [MaxLength(40)]
    public string Street { get; set; }

    [MaxLength(40)]
    public string Position { get; set; }

    [MaxLength(40)]
    public string Section { get; set; }

    [MaxLength(40)]
    public string Direction { get; set; }

    [MaxLength(40)]
    public string Line { get; set; }

    [MaxLength(40)]
    public string Type { get; set; }

    [MaxLength(40)]
    public string MarkingMaterialManufacturer { get; set; }

    [MaxLength(40)]
    public string MarkingMaterialProduct { get; set; }

    [MaxLength(40)]
    public string MarkingMaterialCertificate { get; set; }


    [MaxLength(40)]
    public string MarkingMaterialNumber { get; set; }


    [MaxLength(40)]
    public string GritMaterialBeads { get; set; }

    [MaxLength(40)]
    public string GritMaterialType { get; set; }

    [MaxLength(40)]
    public string GritMaterialMixture { get; set; }

    [MaxLength(40)]
    public string GritMaterialNumber { get; set; }

    [MaxLength(40)]
    public string GripMaterialManufacturer { get; set; }

    [MaxLength(40)]
    public string GripMaterialProduct { get; set; }

    [MaxLength(40)]
    public string GripMaterialType { get; set; }

    [MaxLength(40)]
    public string GripMaterialNumber { get; set; }

    // Events
    [MaxLength(40)]
    public string Remarks { get; set; }

    /// <summary>
    /// Barcode and Rfid are byte arrays, so MaxLength(40) counts array elements and allows at most
    /// 40 bytes, not 40 characters.
    /// </summary>
    [MaxLength(40)]
    public byte[] Barcode { get; set; }

    [MaxLength(40)]
    public byte[] Rfid { get; set; }

    [MaxLength(40)]
    public string SignName { get; set; }

    [MaxLength(40)]
    public string OrderNumber { get; set; }

    [MaxLength(40)]
    public string Format { get; set; }

    /// <summary>
    /// Pictures allows 150 characters, the only string here longer than 40.
    /// </summary>
    [MaxLength(150)]
    public string Pictures { get; set; }

    [MaxLength(40)]
    public string Condition { get; set; }

    [MaxLength(40)]
    public string SymbolCode { get; set; }

    [MaxLength(40)]
    public string SignCode { get; set; }


    public MeasurementSetInfo()
    {
        // Both keys receive separate new GUIDs. MeasurementSetID is not taken from any
        // MeasurementSet object and keeps this random value until reassigned.
        MeasurementSetInfoID = Guid.NewGuid();
        MeasurementSetID = Guid.NewGuid();
        Location = string.Empty;
        Street = String.Empty;
        Position = String.Empty;
        Section = String.Empty;
        Direction = String.Empty;
        Line = String.Empty;
        Type = String.Empty;
        MarkingMaterialManufacturer = String.Empty;
        MarkingMaterialProduct = String.Empty;
        MarkingMaterialCertificate = String.Empty;
        MarkingMaterialNumber = String.Empty;
        GritMaterialBeads = String.Empty;
        GritMaterialType = String.Empty;
        GritMaterialMixture = String.Empty;
        GritMaterialNumber = String.Empty;
        GripMaterialManufacturer = String.Empty;
        GripMaterialProduct = String.Empty;
        GripMaterialType = String.Empty;
        GripMaterialNumber = String.Empty;
        Remarks = String.Empty;
        // Collection expressions give zero-length arrays, so code checking Barcode or Rfid length
        // sees 0 instead of meeting null.
        Barcode = [];
        Rfid = [];
        SignName = String.Empty;
        OrderNumber = String.Empty;
        Format = String.Empty;
        Pictures = String.Empty;
        Condition = String.Empty;
        SymbolCode = String.Empty;
        SignCode = String.Empty;
    }
}
