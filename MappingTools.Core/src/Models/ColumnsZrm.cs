/*
 * Holds forty-three on/off column flags, each exposed as a property for a view to bind to. Every
 * setter compares the incoming value with its private field and returns early when they match.
 * Otherwise it stores the value and calls OnPropertyChanged from ObservableObject, naming the
 * property with nameof. Listeners therefore get exactly one event per real change and none for
 * repeated writes. No flag reads or changes another, so there is no required call order, and one
 * instance can be shared by several bound controls.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;
/// <summary>
/// Several property suffixes here, such as Location, Street, Remarks and the marking-material
/// flags, also appear in ColumnsInfoZrs. They are still separate fields in a separate class:
/// changing Zrm_Street leaves any Zrs_Street untouched and raises only the Zrm_Street event.
/// </summary>
public class ColumnsZrm : ObservableObject
{
	/// <summary>
	/// All forty-three fields start as false, since no constructor or initializer sets them, so a
	/// fresh instance has every column off.
	/// </summary>
	private bool _zrmGeometryValue1;
	private bool _zrmGeometryValue2;
	private bool _zrmGeometryValue3;
	private bool _zrmMeasurementCount;
	private bool _zrmSerial;
	private bool _zrmDateTime;
	private bool _zrmIsOnStandard;
	private bool _zrmUserName;
	private bool _zrmAirHumidity;
	private bool _zrmGpsLong;
	private bool _zrmGpsLat;
	private bool _zrmGpsAltitude;
	private bool _zrmGpsHdop;
	private bool _zrmGpsSatCount;
	private bool _zrmGpsIsValid;
	private bool _zrmInclinoX;
	private bool _zrmInclinoY;
	private bool _zrmCompassAzimut;
	private bool _zrmAirTemperature;
	/// <summary>
	/// The three Standard flags are stored separately from the three plain GeometryValue flags
	/// above. Switching Zrm_GeometryValue1 on does not switch Zrm_GeometryValue1Standard on, or the
	/// reverse.
	/// </summary>
	private bool _zrmGeometryValue1Standard;
	private bool _zrmGeometryValue2Standard;
	private bool _zrmGeometryValue3Standard;
	private bool _zrmLocation;
	private bool _zrmStreet;
	private bool _zrmPosition;
	private bool _zrmSection;
	private bool _zrmDirection;
	private bool _zrmLine;
	private bool _zrmType;
	private bool _zrmMarkingMaterialManufacturer;
	private bool _zrmMarkingMaterialProduct;
	private bool _zrmMarkingMaterialCertificate;
	private bool _zrmMarkingMaterialNumber;
	private bool _zrmGritMaterialBeads;
	private bool _zrmGritMaterialType;
	private bool _zrmGritMaterialMixture;
	private bool _zrmGritMaterialNumber;
	private bool _zrmGripMaterialManufacturer;
	private bool _zrmGripMaterialProduct;
	private bool _zrmGripMaterialType;
	private bool _zrmGripMaterialNumber;
	private bool _zrmRemarks;
	private bool _zrmPicture;
	/// <summary>
	/// Worked example: setting Zrm_GeometryValue1 from false to true stores true and raises one
	/// PropertyChanged named "Zrm_GeometryValue1". Setting it to true again returns at the equality
	/// check, so nothing is raised. Setting it back to false raises one more event.
	/// </summary>
	public bool Zrm_GeometryValue1 { get => _zrmGeometryValue1; set { if (value == _zrmGeometryValue1) return; _zrmGeometryValue1 = value; OnPropertyChanged(nameof(Zrm_GeometryValue1)); } }
	public bool Zrm_GeometryValue2 { get => _zrmGeometryValue2; set { if (value == _zrmGeometryValue2) return; _zrmGeometryValue2 = value; OnPropertyChanged(nameof(Zrm_GeometryValue2)); } }
	public bool Zrm_GeometryValue3 { get => _zrmGeometryValue3; set { if (value == _zrmGeometryValue3) return; _zrmGeometryValue3 = value; OnPropertyChanged(nameof(Zrm_GeometryValue3)); } }
	public bool Zrm_MeasurementCount { get => _zrmMeasurementCount; set { if (value == _zrmMeasurementCount) return; _zrmMeasurementCount = value; OnPropertyChanged(nameof(Zrm_MeasurementCount)); } }
	public bool Zrm_Serial { get => _zrmSerial; set { if (value == _zrmSerial) return; _zrmSerial = value; OnPropertyChanged(nameof(Zrm_Serial)); } }
	public bool Zrm_DateTime { get => _zrmDateTime; set { if (value == _zrmDateTime) return; _zrmDateTime = value; OnPropertyChanged(nameof(Zrm_DateTime)); } }
	/// <summary>
	/// The guard compares plain bool values, so the only outcomes are no change (return, no event)
	/// or a flip (store, one event).
	/// </summary>
	public bool Zrm_IsOnStandard { get => _zrmIsOnStandard; set { if (value == _zrmIsOnStandard) return; _zrmIsOnStandard = value; OnPropertyChanged(nameof(Zrm_IsOnStandard)); } }
	public bool Zrm_UserName { get => _zrmUserName; set { if (value == _zrmUserName) return; _zrmUserName = value; OnPropertyChanged(nameof(Zrm_UserName)); } }
	public bool Zrm_AirHumidity { get => _zrmAirHumidity; set { if (value == _zrmAirHumidity) return; _zrmAirHumidity = value; OnPropertyChanged(nameof(Zrm_AirHumidity)); } }
	/// <summary>
	/// The GPS properties use the capitals "GPS" while their fields use "Gps". The event name comes
	/// from nameof the property, so a binding path must be written "Zrm_GPSLong", and "Zrm_GpsLong"
	/// would not match.
	/// </summary>
	public bool Zrm_GPSLong { get => _zrmGpsLong; set { if (value == _zrmGpsLong) return; _zrmGpsLong = value; OnPropertyChanged(nameof(Zrm_GPSLong)); } }
	public bool Zrm_GPSLat { get => _zrmGpsLat; set { if (value == _zrmGpsLat) return; _zrmGpsLat = value; OnPropertyChanged(nameof(Zrm_GPSLat)); } }
	public bool Zrm_GPSAltitude { get => _zrmGpsAltitude; set { if (value == _zrmGpsAltitude) return; _zrmGpsAltitude = value; OnPropertyChanged(nameof(Zrm_GPSAltitude)); } }
	public bool Zrm_GPSHdop { get => _zrmGpsHdop; set { if (value == _zrmGpsHdop) return; _zrmGpsHdop = value; OnPropertyChanged(nameof(Zrm_GPSHdop)); } }
	public bool Zrm_GPSSatCount { get => _zrmGpsSatCount; set { if (value == _zrmGpsSatCount) return; _zrmGpsSatCount = value; OnPropertyChanged(nameof(Zrm_GPSSatCount)); } }
	public bool Zrm_GPSIsValid { get => _zrmGpsIsValid; set { if (value == _zrmGpsIsValid) return; _zrmGpsIsValid = value; OnPropertyChanged(nameof(Zrm_GPSIsValid)); } }
	/// <summary>
	/// The two Inclino flags are independent: a view may show one axis column without the other.
	/// </summary>
	public bool Zrm_InclinoX { get => _zrmInclinoX; set { if (value == _zrmInclinoX) return; _zrmInclinoX = value; OnPropertyChanged(nameof(Zrm_InclinoX)); } }
	public bool Zrm_InclinoY { get => _zrmInclinoY; set { if (value == _zrmInclinoY) return; _zrmInclinoY = value; OnPropertyChanged(nameof(Zrm_InclinoY)); } }
	public bool Zrm_CompassAzimut { get => _zrmCompassAzimut; set { if (value == _zrmCompassAzimut) return; _zrmCompassAzimut = value; OnPropertyChanged(nameof(Zrm_CompassAzimut)); } }
	public bool Zrm_AirTemperature { get => _zrmAirTemperature; set { if (value == _zrmAirTemperature) return; _zrmAirTemperature = value; OnPropertyChanged(nameof(Zrm_AirTemperature)); } }
	public bool Zrm_GeometryValue1Standard { get => _zrmGeometryValue1Standard; set { if (value == _zrmGeometryValue1Standard) return; _zrmGeometryValue1Standard = value; OnPropertyChanged(nameof(Zrm_GeometryValue1Standard)); } }
	public bool Zrm_GeometryValue2Standard { get => _zrmGeometryValue2Standard; set { if (value == _zrmGeometryValue2Standard) return; _zrmGeometryValue2Standard = value; OnPropertyChanged(nameof(Zrm_GeometryValue2Standard)); } }
	public bool Zrm_GeometryValue3Standard { get => _zrmGeometryValue3Standard; set { if (value == _zrmGeometryValue3Standard) return; _zrmGeometryValue3Standard = value; OnPropertyChanged(nameof(Zrm_GeometryValue3Standard)); } }
	/// <summary>
	/// This group repeats suffixes found in ColumnsInfoZrs but adds Zrm_Line, which that class has
	/// no counterpart for.
	/// </summary>
	public bool Zrm_Location { get => _zrmLocation; set { if (value == _zrmLocation) return; _zrmLocation = value; OnPropertyChanged(nameof(Zrm_Location)); } }
	public bool Zrm_Street { get => _zrmStreet; set { if (value == _zrmStreet) return; _zrmStreet = value; OnPropertyChanged(nameof(Zrm_Street)); } }
	public bool Zrm_Position { get => _zrmPosition; set { if (value == _zrmPosition) return; _zrmPosition = value; OnPropertyChanged(nameof(Zrm_Position)); } }
	public bool Zrm_Section { get => _zrmSection; set { if (value == _zrmSection) return; _zrmSection = value; OnPropertyChanged(nameof(Zrm_Section)); } }
	public bool Zrm_Direction { get => _zrmDirection; set { if (value == _zrmDirection) return; _zrmDirection = value; OnPropertyChanged(nameof(Zrm_Direction)); } }
	public bool Zrm_Line { get => _zrmLine; set { if (value == _zrmLine) return; _zrmLine = value; OnPropertyChanged(nameof(Zrm_Line)); } }
	public bool Zrm_Type { get => _zrmType; set { if (value == _zrmType) return; _zrmType = value; OnPropertyChanged(nameof(Zrm_Type)); } }
	public bool Zrm_MarkingMaterialManufacturer { get => _zrmMarkingMaterialManufacturer; set { if (value == _zrmMarkingMaterialManufacturer) return; _zrmMarkingMaterialManufacturer = value; OnPropertyChanged(nameof(Zrm_MarkingMaterialManufacturer)); } }
	public bool Zrm_MarkingMaterialProduct { get => _zrmMarkingMaterialProduct; set { if (value == _zrmMarkingMaterialProduct) return; _zrmMarkingMaterialProduct = value; OnPropertyChanged(nameof(Zrm_MarkingMaterialProduct)); } }
	public bool Zrm_MarkingMaterialCertificate { get => _zrmMarkingMaterialCertificate; set { if (value == _zrmMarkingMaterialCertificate) return; _zrmMarkingMaterialCertificate = value; OnPropertyChanged(nameof(Zrm_MarkingMaterialCertificate)); } }
	public bool Zrm_MarkingMaterialNumber { get => _zrmMarkingMaterialNumber; set { if (value == _zrmMarkingMaterialNumber) return; _zrmMarkingMaterialNumber = value; OnPropertyChanged(nameof(Zrm_MarkingMaterialNumber)); } }
	/// <summary>
	/// Grit and Grip names differ by one letter, and each property raises its event under its own
	/// exact name. Check the letter when binding or renaming, or the wrong column will be toggled.
	/// </summary>
	public bool Zrm_GritMaterialBeads { get => _zrmGritMaterialBeads; set { if (value == _zrmGritMaterialBeads) return; _zrmGritMaterialBeads = value; OnPropertyChanged(nameof(Zrm_GritMaterialBeads)); } }
	public bool Zrm_GritMaterialType { get => _zrmGritMaterialType; set { if (value == _zrmGritMaterialType) return; _zrmGritMaterialType = value; OnPropertyChanged(nameof(Zrm_GritMaterialType)); } }
	public bool Zrm_GritMaterialMixture { get => _zrmGritMaterialMixture; set { if (value == _zrmGritMaterialMixture) return; _zrmGritMaterialMixture = value; OnPropertyChanged(nameof(Zrm_GritMaterialMixture)); } }
	public bool Zrm_GritMaterialNumber { get => _zrmGritMaterialNumber; set { if (value == _zrmGritMaterialNumber) return; _zrmGritMaterialNumber = value; OnPropertyChanged(nameof(Zrm_GritMaterialNumber)); } }
	public bool Zrm_GripMaterialManufacturer { get => _zrmGripMaterialManufacturer; set { if (value == _zrmGripMaterialManufacturer) return; _zrmGripMaterialManufacturer = value; OnPropertyChanged(nameof(Zrm_GripMaterialManufacturer)); } }
	public bool Zrm_GripMaterialProduct { get => _zrmGripMaterialProduct; set { if (value == _zrmGripMaterialProduct) return; _zrmGripMaterialProduct = value; OnPropertyChanged(nameof(Zrm_GripMaterialProduct)); } }
	public bool Zrm_GripMaterialType { get => _zrmGripMaterialType; set { if (value == _zrmGripMaterialType) return; _zrmGripMaterialType = value; OnPropertyChanged(nameof(Zrm_GripMaterialType)); } }
	public bool Zrm_GripMaterialNumber { get => _zrmGripMaterialNumber; set { if (value == _zrmGripMaterialNumber) return; _zrmGripMaterialNumber = value; OnPropertyChanged(nameof(Zrm_GripMaterialNumber)); } }
	/// <summary>
	/// Zrm_Remarks and Zrm_Picture follow the same guard-store-notify steps as every other setter
	/// in the class.
	/// </summary>
	public bool Zrm_Remarks { get => _zrmRemarks; set { if (value == _zrmRemarks) return; _zrmRemarks = value; OnPropertyChanged(nameof(Zrm_Remarks)); } }
	public bool Zrm_Picture { get => _zrmPicture; set { if (value == _zrmPicture) return; _zrmPicture = value; OnPropertyChanged(nameof(Zrm_Picture)); } }
}
