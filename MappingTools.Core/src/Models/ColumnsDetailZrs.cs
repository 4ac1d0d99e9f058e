/*
 * Holds a set of independent on/off switches. Each is a bool property that starts false and raises
 * PropertyChanged through the ObservableObject base only when its value really changes. Every
 * property has the same shape: a private backing field, a getter that returns it, and a setter
 * that compares, stores and then notifies. A bound view therefore sees each real toggle once. No
 * property reads or writes another, so the switches can be set in any order.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Xml.Serialization;

namespace MappingTools.Core.Models;

public class ColumnsDetailZrs : ObservableObject
{
    /// <summary>
    /// Backing fields are never initialized, so a new instance has every switch off until a caller
    /// sets it.
    /// </summary>
    private bool _zrsGeometryValue1;

    /// <summary>
    /// The early return keeps a repeated assignment silent: setting true on a false flag raises one
    /// event, and setting true again raises none. OnPropertyChanged is called without an argument,
    /// so the caller member name supplies "Zrs_GeometryValue1" as the reported property name.
    /// </summary>
    public bool Zrs_GeometryValue1 { get => _zrsGeometryValue1; set { if (value == _zrsGeometryValue1) { return; } _zrsGeometryValue1 = value; OnPropertyChanged(); } }

    private bool _zrsGeometryValue2;

    public bool Zrs_GeometryValue2 { get => _zrsGeometryValue2; set { if (value == _zrsGeometryValue2) { return; } _zrsGeometryValue2 = value; OnPropertyChanged(); } }

    private bool _zrsGeometryValue3;

    public bool Zrs_GeometryValue3 { get => _zrsGeometryValue3; set { if (value == _zrsGeometryValue3) { return; } _zrsGeometryValue3 = value; OnPropertyChanged(); } }

    private bool _zrsColor;
    /// <summary>
    /// Zrs_Color has no counterpart in ColumnsDetailZrm, so code that treats both detail classes
    /// alike must handle it separately.
    /// </summary>
    public bool Zrs_Color { get => _zrsColor; set { if (value == _zrsColor) { return; } _zrsColor = value; OnPropertyChanged(); } }

    private bool _zrsMeasurementNumber;
    public bool Zrs_MeasurementNumber { get => _zrsMeasurementNumber; set { if (value == _zrsMeasurementNumber) { return; } _zrsMeasurementNumber = value; OnPropertyChanged(); } }

    private bool _zrsDateTime;
    public bool Zrs_DateTime { get => _zrsDateTime; set { if (value == _zrsDateTime) { return; } _zrsDateTime = value; OnPropertyChanged(); } }

    private bool _zrsIsOnStandard;

    public bool Zrs_IsOnStandard { get => _zrsIsOnStandard; set { if (value == _zrsIsOnStandard) { return; } _zrsIsOnStandard = value; OnPropertyChanged(); } }

    private bool _zrsUserName;

    public bool Zrs_UserName { get => _zrsUserName; set { if (value == _zrsUserName) { return; } _zrsUserName = value; OnPropertyChanged(); } }

    private bool _zrsAirHumidity;
    public bool Zrs_AirHumidity { get => _zrsAirHumidity; set { if (value == _zrsAirHumidity) { return; } _zrsAirHumidity = value; OnPropertyChanged(); } }

    private bool _zrsGpsLong;
    /// <summary>
    /// The event reports the property name Zrs_GPSLong, not the field spelling with Gps, so
    /// bindings and event handlers must use the property's casing.
    /// </summary>
    public bool Zrs_GPSLong { get => _zrsGpsLong; set { if (value == _zrsGpsLong) { return; } _zrsGpsLong = value; OnPropertyChanged(); } }

    private bool _zrsGpsLat;
    public bool Zrs_GPSLat { get => _zrsGpsLat; set { if (value == _zrsGpsLat) { return; } _zrsGpsLat = value; OnPropertyChanged(); } }

    private bool _zrsGpsAltitude;
    public bool Zrs_GPSAltitude { get => _zrsGpsAltitude; set { if (value == _zrsGpsAltitude) { return; } _zrsGpsAltitude = value; OnPropertyChanged(); } }

    private bool _zrsGpsHdop;
    public bool Zrs_GPSHdop { get => _zrsGpsHdop; set { if (value == _zrsGpsHdop) { return; } _zrsGpsHdop = value; OnPropertyChanged(); } }

    private bool _zrsGpsSatCount;
    public bool Zrs_GPSSatCount { get => _zrsGpsSatCount; set { if (value == _zrsGpsSatCount) { return; } _zrsGpsSatCount = value; OnPropertyChanged(); } }

    private bool _zrsGpsIsValid;
    public bool Zrs_GPSIsValid { get => _zrsGpsIsValid; set { if (value == _zrsGpsIsValid) { return; } _zrsGpsIsValid = value; OnPropertyChanged(); } }

    private bool _zrsAirTemperature;

    public bool Zrs_AirTemperature { get => _zrsAirTemperature; set { if (value == _zrsAirTemperature) { return; } _zrsAirTemperature = value; OnPropertyChanged(); } }

    private bool _zrsGeometryValue1Standard;
    /// <summary>
    /// The Standard flags are stored apart from the plain geometry flags; turning on
    /// Zrs_GeometryValue1Standard leaves Zrs_GeometryValue1 unchanged.
    /// </summary>
    public bool Zrs_GeometryValue1Standard { get => _zrsGeometryValue1Standard; set { if (value == _zrsGeometryValue1Standard) { return; } _zrsGeometryValue1Standard = value; OnPropertyChanged(); } }

    private bool _zrsGeometryValue2Standard;
    public bool Zrs_GeometryValue2Standard { get => _zrsGeometryValue2Standard; set { if (value == _zrsGeometryValue2Standard) { return; } _zrsGeometryValue2Standard = value; OnPropertyChanged(); } }

    private bool _zrsGeometryValue3Standard;
    public bool Zrs_GeometryValue3Standard { get => _zrsGeometryValue3Standard; set { if (value == _zrsGeometryValue3Standard) { return; } _zrsGeometryValue3Standard = value; OnPropertyChanged(); } }

    private bool _zrsPicture;

    public bool Zrs_Picture { get => _zrsPicture; set { if (value == _zrsPicture) { return; } _zrsPicture = value; OnPropertyChanged(); } }

    private bool _zrsEntranceAngle;

    /// <summary>
    /// The two entrance angle switches exist only in this class and not in ColumnsDetailZrm.
    /// </summary>
    public bool Zrs_EntranceAngle { get => _zrsEntranceAngle; set { if (value == _zrsEntranceAngle) { return; } _zrsEntranceAngle = value; OnPropertyChanged(); } }

    private bool _zrsEntranceAngle2;

    public bool Zrs_EntranceAngle2 { get => _zrsEntranceAngle2; set { if (value == _zrsEntranceAngle2) { return; } _zrsEntranceAngle2 = value; OnPropertyChanged(); } }
}
