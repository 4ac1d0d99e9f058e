/*
 * Defines two groups of bool switches with change notification, both built on ObservableObject.
 * ColumnsDetailZrm largely mirrors ColumnsDetailZrs under the Zrm_ prefix; it adds inclination and
 * compass switches and lacks the color and entrance angle ones. ColumnsInfoZrm holds a separate
 * set for location, marking, grit and grip material, and remarks. Each property keeps its value in
 * a private field, returns early when the new value equals the old one, and otherwise notifies
 * under its own property name. The two classes share no state and no property names, so an
 * instance of one never reports changes for the other.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Xml.Serialization;

namespace MappingTools.Core.Models;

/// <summary>
/// Every switch here starts false. A caller turns on the ones it wants in any order, since no
/// setter looks at another property.
/// </summary>
public class ColumnsDetailZrm : ObservableObject
{
    private bool _zrmGeometryValue1;

    /// <summary>
    /// Assigning the current value returns before OnPropertyChanged, so only real changes reach
    /// listeners. For example, going from false to true raises one event named Zrm_GeometryValue1,
    /// and a second assignment of true raises nothing.
    /// </summary>
    public bool Zrm_GeometryValue1 { get => _zrmGeometryValue1; set { if (value == _zrmGeometryValue1) { return; } _zrmGeometryValue1 = value; OnPropertyChanged(); } }

    private bool _zrmGeometryValue2;

    public bool Zrm_GeometryValue2 { get => _zrmGeometryValue2; set { if (value == _zrmGeometryValue2) { return; } _zrmGeometryValue2 = value; OnPropertyChanged(); } }

    private bool _zrmGeometryValue3;

    public bool Zrm_GeometryValue3 { get => _zrmGeometryValue3; set { if (value == _zrmGeometryValue3) { return; } _zrmGeometryValue3 = value; OnPropertyChanged(); } }

    private bool _zrmMeasurementNumber;
    public bool Zrm_MeasurementNumber { get => _zrmMeasurementNumber; set { if (value == _zrmMeasurementNumber) { return; } _zrmMeasurementNumber = value; OnPropertyChanged(); } }

    private bool _zrmDateTime;
    public bool Zrm_DateTime { get => _zrmDateTime; set { if (value == _zrmDateTime) { return; } _zrmDateTime = value; OnPropertyChanged(); } }

    private bool _zrmIsOnStandard;

    public bool Zrm_IsOnStandard { get => _zrmIsOnStandard; set { if (value == _zrmIsOnStandard) { return; } _zrmIsOnStandard = value; OnPropertyChanged(); } }

    private bool _zrmUserName;

    public bool Zrm_UserName { get => _zrmUserName; set { if (value == _zrmUserName) { return; } _zrmUserName = value; OnPropertyChanged(); } }

    private bool _zrmAirHumidity;
    public bool Zrm_AirHumidity { get => _zrmAirHumidity; set { if (value == _zrmAirHumidity) { return; } _zrmAirHumidity = value; OnPropertyChanged(); } }

    private bool _zrmGpsLong;
    /// <summary>
    /// The event name comes from the property, Zrm_GPSLong, not from the differently cased field,
    /// so bindings must match the property spelling.
    /// </summary>
    public bool Zrm_GPSLong { get => _zrmGpsLong; set { if (value == _zrmGpsLong) { return; } _zrmGpsLong = value; OnPropertyChanged(); } }

    private bool _zrmGpsLat;
    public bool Zrm_GPSLat { get => _zrmGpsLat; set { if (value == _zrmGpsLat) { return; } _zrmGpsLat = value; OnPropertyChanged(); } }

    private bool _zrmGpsAltitude;
    public bool Zrm_GPSAltitude { get => _zrmGpsAltitude; set { if (value == _zrmGpsAltitude) { return; } _zrmGpsAltitude = value; OnPropertyChanged(); } }

    private bool _zrmGpsHdop;
    public bool Zrm_GPSHdop { get => _zrmGpsHdop; set { if (value == _zrmGpsHdop) { return; } _zrmGpsHdop = value; OnPropertyChanged(); } }

    private bool _zrmGpsSatCount;
    public bool Zrm_GPSSatCount { get => _zrmGpsSatCount; set { if (value == _zrmGpsSatCount) { return; } _zrmGpsSatCount = value; OnPropertyChanged(); } }

    private bool _zrmGpsIsValid;
    public bool Zrm_GPSIsValid { get => _zrmGpsIsValid; set { if (value == _zrmGpsIsValid) { return; } _zrmGpsIsValid = value; OnPropertyChanged(); } }

    private bool _zrmInclinoX;

    /// <summary>
    /// Zrm_InclinoX, Zrm_InclinoY and Zrm_CompassAzimut appear only in this class, not in
    /// ColumnsDetailZrs. Code that maps one detail class onto the other has no target for them.
    /// </summary>
    public bool Zrm_InclinoX { get => _zrmInclinoX; set { if (value == _zrmInclinoX) { return; } _zrmInclinoX = value; OnPropertyChanged(); } }

    private bool _zrmInclinoY;

    public bool Zrm_InclinoY { get => _zrmInclinoY; set { if (value == _zrmInclinoY) { return; } _zrmInclinoY = value; OnPropertyChanged(); } }

    private bool _zrmCompassAzimut;

    public bool Zrm_CompassAzimut { get => _zrmCompassAzimut; set { if (value == _zrmCompassAzimut) { return; } _zrmCompassAzimut = value; OnPropertyChanged(); } }

    private bool _zrmAirTemperature;

    public bool Zrm_AirTemperature { get => _zrmAirTemperature; set { if (value == _zrmAirTemperature) { return; } _zrmAirTemperature = value; OnPropertyChanged(); } }

    private bool _zrmGeometryValue1Standard;
    /// <summary>
    /// The Standard switches are independent of the plain geometry switches; setting one never
    /// changes the matching Zrm_GeometryValue flag.
    /// </summary>
    public bool Zrm_GeometryValue1Standard { get => _zrmGeometryValue1Standard; set { if (value == _zrmGeometryValue1Standard) { return; } _zrmGeometryValue1Standard = value; OnPropertyChanged(); } }

    private bool _zrmGeometryValue2Standard;
    public bool Zrm_GeometryValue2Standard { get => _zrmGeometryValue2Standard; set { if (value == _zrmGeometryValue2Standard) { return; } _zrmGeometryValue2Standard = value; OnPropertyChanged(); } }

    private bool _zrmGeometryValue3Standard;
    public bool Zrm_GeometryValue3Standard { get => _zrmGeometryValue3Standard; set { if (value == _zrmGeometryValue3Standard) { return; } _zrmGeometryValue3Standard = value; OnPropertyChanged(); } }

    private bool _zrmPicture;

    /// <summary>
    /// Any new switch added here needs its own field and the same compare, store and notify setter
    /// to be observable like the rest.
    /// </summary>
    public bool Zrm_Picture { get => _zrmPicture; set { if (value == _zrmPicture) { return; } _zrmPicture = value; OnPropertyChanged(); } }
}

/// <summary>
/// Holds a second, separate group of switches with the same setter pattern. It shares no fields
/// with ColumnsDetailZrm, so a view bound to both groups needs both instances.
/// </summary>
public class ColumnsInfoZrm : ObservableObject
{
    /// <summary>
    /// The location, street, position, section, direction, line and type switches are independent
    /// of the material switches below.
    /// </summary>
    private bool _zrmLocation;
    public bool Zrm_Location { get => _zrmLocation; set { if (value == _zrmLocation) { return; } _zrmLocation = value; OnPropertyChanged(); } }

    private bool _zrmStreet;
    public bool Zrm_Street { get => _zrmStreet; set { if (value == _zrmStreet) { return; } _zrmStreet = value; OnPropertyChanged(); } }

    private bool _zrmPosition;
    public bool Zrm_Position { get => _zrmPosition; set { if (value == _zrmPosition) { return; } _zrmPosition = value; OnPropertyChanged(); } }

    private bool _zrmSection;
    public bool Zrm_Section { get => _zrmSection; set { if (value == _zrmSection) { return; } _zrmSection = value; OnPropertyChanged(); } }

    private bool _zrmDirection;
    public bool Zrm_Direction { get => _zrmDirection; set { if (value == _zrmDirection) { return; } _zrmDirection = value; OnPropertyChanged(); } }

    private bool _zrmLine;
    public bool Zrm_Line { get => _zrmLine; set { if (value == _zrmLine) { return; } _zrmLine = value; OnPropertyChanged(); } }

    private bool _zrmType;
    public bool Zrm_Type { get => _zrmType; set { if (value == _zrmType) { return; } _zrmType = value; OnPropertyChanged(); } }

    private bool _zrmMarkingMaterialManufacturer;

    /// <summary>
    /// The marking, grit and grip material groups each have four switches. Setting one switch in a
    /// group does not set the others, so a caller that wants a whole group must set each one.
    /// </summary>
    public bool Zrm_MarkingMaterialManufacturer { get => _zrmMarkingMaterialManufacturer; set { if (value == _zrmMarkingMaterialManufacturer) { return; } _zrmMarkingMaterialManufacturer = value; OnPropertyChanged(); } }

    private bool _zrmMarkingMaterialProduct;

    public bool Zrm_MarkingMaterialProduct { get => _zrmMarkingMaterialProduct; set { if (value == _zrmMarkingMaterialProduct) { return; } _zrmMarkingMaterialProduct = value; OnPropertyChanged(); } }

    private bool _zrmMarkingMaterialCertificate;

    public bool Zrm_MarkingMaterialCertificate { get => _zrmMarkingMaterialCertificate; set { if (value == _zrmMarkingMaterialCertificate) { return; } _zrmMarkingMaterialCertificate = value; OnPropertyChanged(); } }

    private bool _zrmMarkingMaterialNumber;

    public bool Zrm_MarkingMaterialNumber { get => _zrmMarkingMaterialNumber; set { if (value == _zrmMarkingMaterialNumber) { return; } _zrmMarkingMaterialNumber = value; OnPropertyChanged(); } }

    private bool _zrmGritMaterialBeads;

    public bool Zrm_GritMaterialBeads { get => _zrmGritMaterialBeads; set { if (value == _zrmGritMaterialBeads) { return; } _zrmGritMaterialBeads = value; OnPropertyChanged(); } }

    private bool _zrmGritMaterialType;

    public bool Zrm_GritMaterialType { get => _zrmGritMaterialType; set { if (value == _zrmGritMaterialType) { return; } _zrmGritMaterialType = value; OnPropertyChanged(); } }

    private bool _zrmGritMaterialMixture;

    public bool Zrm_GritMaterialMixture { get => _zrmGritMaterialMixture; set { if (value == _zrmGritMaterialMixture) { return; } _zrmGritMaterialMixture = value; OnPropertyChanged(); } }

    private bool _zrmGritMaterialNumber;
    public bool Zrm_GritMaterialNumber { get => _zrmGritMaterialNumber; set { if (value == _zrmGritMaterialNumber) { return; } _zrmGritMaterialNumber = value; OnPropertyChanged(); } }

    private bool _zrmGripMaterialManufacturer;

    /// <summary>
    /// Grip and grit names differ by one letter, but the properties are distinct:
    /// Zrm_GripMaterialType and Zrm_GritMaterialType store and notify separately.
    /// </summary>
    public bool Zrm_GripMaterialManufacturer { get => _zrmGripMaterialManufacturer; set { if (value == _zrmGripMaterialManufacturer) { return; } _zrmGripMaterialManufacturer = value; OnPropertyChanged(); } }

    private bool _zrmGripMaterialProduct;

    public bool Zrm_GripMaterialProduct { get => _zrmGripMaterialProduct; set { if (value == _zrmGripMaterialProduct) { return; } _zrmGripMaterialProduct = value; OnPropertyChanged(); } }

    private bool _zrmGripMaterialType;

    public bool Zrm_GripMaterialType { get => _zrmGripMaterialType; set { if (value == _zrmGripMaterialType) { return; } _zrmGripMaterialType = value; OnPropertyChanged(); } }

    private bool _zrmGripMaterialNumber;
    public bool Zrm_GripMaterialNumber { get => _zrmGripMaterialNumber; set { if (value == _zrmGripMaterialNumber) { return; } _zrmGripMaterialNumber = value; OnPropertyChanged(); } }

    private bool _zrmRemarks;
    /// <summary>
    /// Zrm_Remarks, like every switch in this class, defaults to false and raises PropertyChanged
    /// only when its value flips.
    /// </summary>
    public bool Zrm_Remarks { get => _zrmRemarks; set { if (value == _zrmRemarks) { return; } _zrmRemarks = value; OnPropertyChanged(); } }
}
