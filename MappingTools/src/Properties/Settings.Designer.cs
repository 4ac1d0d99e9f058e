using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Windows;

namespace MappingTools.Properties;

[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
internal sealed class Settings : ApplicationSettingsBase
{
    private static Settings defaultInstance = (Settings)Synchronized(new Settings());

    public static Settings Default => defaultInstance;

    #region Window

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
    public int SelectedStyle
    {
        get => (int)this[nameof(SelectedStyle)];
        set => this[nameof(SelectedStyle)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("100")]
    public double WindowTop
    {
        get => (double)this[nameof(WindowTop)];
        set => this[nameof(WindowTop)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("100")]
    public double WindowLeft
    {
        get => (double)this[nameof(WindowLeft)];
        set => this[nameof(WindowLeft)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("768")]
    public double WindowHeight
    {
        get => (double)this[nameof(WindowHeight)];
        set => this[nameof(WindowHeight)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1024")]
    public double WindowWidth
    {
        get => (double)this[nameof(WindowWidth)];
        set => this[nameof(WindowWidth)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("Normal")]
    public WindowState WindowState
    {
        get => (WindowState)this[nameof(WindowState)];
        set => this[nameof(WindowState)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0.75")]
    public double OpenStreetMapOpacity
    {
        get => (double)this[nameof(OpenStreetMapOpacity)];
        set => this[nameof(OpenStreetMapOpacity)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool MapShowZoomBar
    {
        get => (bool)this[nameof(MapShowZoomBar)];
        set => this[nameof(MapShowZoomBar)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool MapShowMinimap
    {
        get => (bool)this[nameof(MapShowMinimap)];
        set => this[nameof(MapShowMinimap)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool IsPinnedDatabase
    {
        get => (bool)this[nameof(IsPinnedDatabase)];
        set => this[nameof(IsPinnedDatabase)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool IsPinnedMap
    {
        get => (bool)this[nameof(IsPinnedMap)];
        set => this[nameof(IsPinnedMap)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool IsPinnedData
    {
        get => (bool)this[nameof(IsPinnedData)];
        set => this[nameof(IsPinnedData)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool IsPinnedDetails
    {
        get => (bool)this[nameof(IsPinnedDetails)];
        set => this[nameof(IsPinnedDetails)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool View_IsPinnedChart
    {
        get => (bool)this[nameof(View_IsPinnedChart)];
        set => this[nameof(View_IsPinnedChart)] = value;
    }

    #endregion

    #region Chart

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Chart_UseProfileColors
    {
        get => (bool)this[nameof(Chart_UseProfileColors)];
        set => this[nameof(Chart_UseProfileColors)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Chart_ShowRLPassLine
    {
        get => (bool)this[nameof(Chart_ShowRLPassLine)];
        set => this[nameof(Chart_ShowRLPassLine)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Chart_ShowLegend
    {
        get => (bool)this[nameof(Chart_ShowLegend)];
        set => this[nameof(Chart_ShowLegend)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Chart_UserHiddenByChoice
    {
        get => (bool)this[nameof(Chart_UserHiddenByChoice)];
        set => this[nameof(Chart_UserHiddenByChoice)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("en")]
    public string Culture
    {
        get => (string)this[nameof(Culture)];
        set => this[nameof(Culture)] = value;
    }

    #endregion

    #region Zrm data columns

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue1
    {
        get => (bool)this[nameof(Zrm_GeometryValue1)];
        set => this[nameof(Zrm_GeometryValue1)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue2
    {
        get => (bool)this[nameof(Zrm_GeometryValue2)];
        set => this[nameof(Zrm_GeometryValue2)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GeometryValue3
    {
        get => (bool)this[nameof(Zrm_GeometryValue3)];
        set => this[nameof(Zrm_GeometryValue3)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MeasurementCount
    {
        get => (bool)this[nameof(Zrm_MeasurementCount)];
        set => this[nameof(Zrm_MeasurementCount)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Serial
    {
        get => (bool)this[nameof(Zrm_Serial)];
        set => this[nameof(Zrm_Serial)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_DateTime
    {
        get => (bool)this[nameof(Zrm_DateTime)];
        set => this[nameof(Zrm_DateTime)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_IsOnStandard
    {
        get => (bool)this[nameof(Zrm_IsOnStandard)];
        set => this[nameof(Zrm_IsOnStandard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_UserName
    {
        get => (bool)this[nameof(Zrm_UserName)];
        set => this[nameof(Zrm_UserName)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_AirHumidity
    {
        get => (bool)this[nameof(Zrm_AirHumidity)];
        set => this[nameof(Zrm_AirHumidity)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GPSLong
    {
        get => (bool)this[nameof(Zrm_GPSLong)];
        set => this[nameof(Zrm_GPSLong)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GPSLat
    {
        get => (bool)this[nameof(Zrm_GPSLat)];
        set => this[nameof(Zrm_GPSLat)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GPSAltitude
    {
        get => (bool)this[nameof(Zrm_GPSAltitude)];
        set => this[nameof(Zrm_GPSAltitude)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GPSHdop
    {
        get => (bool)this[nameof(Zrm_GPSHdop)];
        set => this[nameof(Zrm_GPSHdop)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GPSSatCount
    {
        get => (bool)this[nameof(Zrm_GPSSatCount)];
        set => this[nameof(Zrm_GPSSatCount)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GPSIsValid
    {
        get => (bool)this[nameof(Zrm_GPSIsValid)];
        set => this[nameof(Zrm_GPSIsValid)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_InclinoX
    {
        get => (bool)this[nameof(Zrm_InclinoX)];
        set => this[nameof(Zrm_InclinoX)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_InclinoY
    {
        get => (bool)this[nameof(Zrm_InclinoY)];
        set => this[nameof(Zrm_InclinoY)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_CompassAzimut
    {
        get => (bool)this[nameof(Zrm_CompassAzimut)];
        set => this[nameof(Zrm_CompassAzimut)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_AirTemperature
    {
        get => (bool)this[nameof(Zrm_AirTemperature)];
        set => this[nameof(Zrm_AirTemperature)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue1Standard
    {
        get => (bool)this[nameof(Zrm_GeometryValue1Standard)];
        set => this[nameof(Zrm_GeometryValue1Standard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue2Standard
    {
        get => (bool)this[nameof(Zrm_GeometryValue2Standard)];
        set => this[nameof(Zrm_GeometryValue2Standard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GeometryValue3Standard
    {
        get => (bool)this[nameof(Zrm_GeometryValue3Standard)];
        set => this[nameof(Zrm_GeometryValue3Standard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Location
    {
        get => (bool)this[nameof(Zrm_Location)];
        set => this[nameof(Zrm_Location)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Street
    {
        get => (bool)this[nameof(Zrm_Street)];
        set => this[nameof(Zrm_Street)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Position
    {
        get => (bool)this[nameof(Zrm_Position)];
        set => this[nameof(Zrm_Position)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Section
    {
        get => (bool)this[nameof(Zrm_Section)];
        set => this[nameof(Zrm_Section)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Direction
    {
        get => (bool)this[nameof(Zrm_Direction)];
        set => this[nameof(Zrm_Direction)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Line
    {
        get => (bool)this[nameof(Zrm_Line)];
        set => this[nameof(Zrm_Line)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Type
    {
        get => (bool)this[nameof(Zrm_Type)];
        set => this[nameof(Zrm_Type)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialManufacturer
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialManufacturer)];
        set => this[nameof(Zrm_MarkingMaterialManufacturer)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialProduct
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialProduct)];
        set => this[nameof(Zrm_MarkingMaterialProduct)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialCertificate
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialCertificate)];
        set => this[nameof(Zrm_MarkingMaterialCertificate)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialNumber
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialNumber)];
        set => this[nameof(Zrm_MarkingMaterialNumber)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialBeads
    {
        get => (bool)this[nameof(Zrm_GritMaterialBeads)];
        set => this[nameof(Zrm_GritMaterialBeads)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialType
    {
        get => (bool)this[nameof(Zrm_GritMaterialType)];
        set => this[nameof(Zrm_GritMaterialType)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialMixture
    {
        get => (bool)this[nameof(Zrm_GritMaterialMixture)];
        set => this[nameof(Zrm_GritMaterialMixture)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialNumber
    {
        get => (bool)this[nameof(Zrm_GritMaterialNumber)];
        set => this[nameof(Zrm_GritMaterialNumber)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialManufacturer
    {
        get => (bool)this[nameof(Zrm_GripMaterialManufacturer)];
        set => this[nameof(Zrm_GripMaterialManufacturer)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialProduct
    {
        get => (bool)this[nameof(Zrm_GripMaterialProduct)];
        set => this[nameof(Zrm_GripMaterialProduct)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialType
    {
        get => (bool)this[nameof(Zrm_GripMaterialType)];
        set => this[nameof(Zrm_GripMaterialType)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialNumber
    {
        get => (bool)this[nameof(Zrm_GripMaterialNumber)];
        set => this[nameof(Zrm_GripMaterialNumber)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Remarks
    {
        get => (bool)this[nameof(Zrm_Remarks)];
        set => this[nameof(Zrm_Remarks)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_Picture
    {
        get => (bool)this[nameof(Zrm_Picture)];
        set => this[nameof(Zrm_Picture)] = value;
    }

    #endregion

    #region Units and map

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool UpgradeRequired
    {
        get => (bool)this[nameof(UpgradeRequired)];
        set => this[nameof(UpgradeRequired)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
    public int TemperatureUnit
    {
        get => (int)this[nameof(TemperatureUnit)];
        set => this[nameof(TemperatureUnit)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
    public int DistanceUnit
    {
        get => (int)this[nameof(DistanceUnit)];
        set => this[nameof(DistanceUnit)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
    public int SpeedUnit
    {
        get => (int)this[nameof(SpeedUnit)];
        set => this[nameof(SpeedUnit)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
    public double OpenStreetMapOpacity1
    {
        get => (double)this[nameof(OpenStreetMapOpacity1)];
        set => this[nameof(OpenStreetMapOpacity1)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0.5")]
    public double OpenStreetMapOpacity2
    {
        get => (double)this[nameof(OpenStreetMapOpacity2)];
        set => this[nameof(OpenStreetMapOpacity2)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
    public double OpenStreetMapOpacity3
    {
        get => (double)this[nameof(OpenStreetMapOpacity3)];
        set => this[nameof(OpenStreetMapOpacity3)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("4")]
    public double MapDefaultZoom
    {
        get => (double)this[nameof(MapDefaultZoom)];
        set => this[nameof(MapDefaultZoom)] = value;
    }

    #endregion

    #region Zrs data columns

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue1
    {
        get => (bool)this[nameof(Zrs_GeometryValue1)];
        set => this[nameof(Zrs_GeometryValue1)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue2
    {
        get => (bool)this[nameof(Zrs_GeometryValue2)];
        set => this[nameof(Zrs_GeometryValue2)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue3
    {
        get => (bool)this[nameof(Zrs_GeometryValue3)];
        set => this[nameof(Zrs_GeometryValue3)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Color
    {
        get => (bool)this[nameof(Zrs_Color)];
        set => this[nameof(Zrs_Color)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MeasurementCount
    {
        get => (bool)this[nameof(Zrs_MeasurementCount)];
        set => this[nameof(Zrs_MeasurementCount)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Serial
    {
        get => (bool)this[nameof(Zrs_Serial)];
        set => this[nameof(Zrs_Serial)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_DateTime
    {
        get => (bool)this[nameof(Zrs_DateTime)];
        set => this[nameof(Zrs_DateTime)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_IsOnStandard
    {
        get => (bool)this[nameof(Zrs_IsOnStandard)];
        set => this[nameof(Zrs_IsOnStandard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_UserName
    {
        get => (bool)this[nameof(Zrs_UserName)];
        set => this[nameof(Zrs_UserName)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_AirHumidity
    {
        get => (bool)this[nameof(Zrs_AirHumidity)];
        set => this[nameof(Zrs_AirHumidity)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GPSLong
    {
        get => (bool)this[nameof(Zrs_GPSLong)];
        set => this[nameof(Zrs_GPSLong)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GPSLat
    {
        get => (bool)this[nameof(Zrs_GPSLat)];
        set => this[nameof(Zrs_GPSLat)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GPSAltitude
    {
        get => (bool)this[nameof(Zrs_GPSAltitude)];
        set => this[nameof(Zrs_GPSAltitude)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_GPSHdop
    {
        get => (bool)this[nameof(Zrs_GPSHdop)];
        set => this[nameof(Zrs_GPSHdop)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_GPSSatCount
    {
        get => (bool)this[nameof(Zrs_GPSSatCount)];
        set => this[nameof(Zrs_GPSSatCount)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_GPSIsValid
    {
        get => (bool)this[nameof(Zrs_GPSIsValid)];
        set => this[nameof(Zrs_GPSIsValid)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_AirTemperature
    {
        get => (bool)this[nameof(Zrs_AirTemperature)];
        set => this[nameof(Zrs_AirTemperature)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue1Standard
    {
        get => (bool)this[nameof(Zrs_GeometryValue1Standard)];
        set => this[nameof(Zrs_GeometryValue1Standard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue2Standard
    {
        get => (bool)this[nameof(Zrs_GeometryValue2Standard)];
        set => this[nameof(Zrs_GeometryValue2Standard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue3Standard
    {
        get => (bool)this[nameof(Zrs_GeometryValue3Standard)];
        set => this[nameof(Zrs_GeometryValue3Standard)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Location
    {
        get => (bool)this[nameof(Zrs_Location)];
        set => this[nameof(Zrs_Location)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Street
    {
        get => (bool)this[nameof(Zrs_Street)];
        set => this[nameof(Zrs_Street)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Position
    {
        get => (bool)this[nameof(Zrs_Position)];
        set => this[nameof(Zrs_Position)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Section
    {
        get => (bool)this[nameof(Zrs_Section)];
        set => this[nameof(Zrs_Section)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Direction
    {
        get => (bool)this[nameof(Zrs_Direction)];
        set => this[nameof(Zrs_Direction)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Type
    {
        get => (bool)this[nameof(Zrs_Type)];
        set => this[nameof(Zrs_Type)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialManufacturer
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialManufacturer)];
        set => this[nameof(Zrs_MarkingMaterialManufacturer)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialProduct
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialProduct)];
        set => this[nameof(Zrs_MarkingMaterialProduct)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialCertificate
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialCertificate)];
        set => this[nameof(Zrs_MarkingMaterialCertificate)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialNumber
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialNumber)];
        set => this[nameof(Zrs_MarkingMaterialNumber)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Remarks
    {
        get => (bool)this[nameof(Zrs_Remarks)];
        set => this[nameof(Zrs_Remarks)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_SignName
    {
        get => (bool)this[nameof(Zrs_SignName)];
        set => this[nameof(Zrs_SignName)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_OrderNumber
    {
        get => (bool)this[nameof(Zrs_OrderNumber)];
        set => this[nameof(Zrs_OrderNumber)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Format
    {
        get => (bool)this[nameof(Zrs_Format)];
        set => this[nameof(Zrs_Format)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Picture
    {
        get => (bool)this[nameof(Zrs_Picture)];
        set => this[nameof(Zrs_Picture)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Condition
    {
        get => (bool)this[nameof(Zrs_Condition)];
        set => this[nameof(Zrs_Condition)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_SignCode
    {
        get => (bool)this[nameof(Zrs_SignCode)];
        set => this[nameof(Zrs_SignCode)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("41")]
    public double Data_RowHeight_Zrm
    {
        get => (double)this[nameof(Data_RowHeight_Zrm)];
        set => this[nameof(Data_RowHeight_Zrm)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("41")]
    public double Data_RowHeight_Zrs
    {
        get => (double)this[nameof(Data_RowHeight_Zrs)];
        set => this[nameof(Data_RowHeight_Zrs)] = value;
    }

    #endregion

    #region Zrm detail columns

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue1_Detail
    {
        get => (bool)this[nameof(Zrm_GeometryValue1_Detail)];
        set => this[nameof(Zrm_GeometryValue1_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue2_Detail
    {
        get => (bool)this[nameof(Zrm_GeometryValue2_Detail)];
        set => this[nameof(Zrm_GeometryValue2_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GeometryValue3_Detail
    {
        get => (bool)this[nameof(Zrm_GeometryValue3_Detail)];
        set => this[nameof(Zrm_GeometryValue3_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MeasurementNumber_Detail
    {
        get => (bool)this[nameof(Zrm_MeasurementNumber_Detail)];
        set => this[nameof(Zrm_MeasurementNumber_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_DateTime_Detail
    {
        get => (bool)this[nameof(Zrm_DateTime_Detail)];
        set => this[nameof(Zrm_DateTime_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_IsOnStandard_Detail
    {
        get => (bool)this[nameof(Zrm_IsOnStandard_Detail)];
        set => this[nameof(Zrm_IsOnStandard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_UserName_Detail
    {
        get => (bool)this[nameof(Zrm_UserName_Detail)];
        set => this[nameof(Zrm_UserName_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_AirHumidity_Detail
    {
        get => (bool)this[nameof(Zrm_AirHumidity_Detail)];
        set => this[nameof(Zrm_AirHumidity_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GPSLong_Detail
    {
        get => (bool)this[nameof(Zrm_GPSLong_Detail)];
        set => this[nameof(Zrm_GPSLong_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GPSLat_Detail
    {
        get => (bool)this[nameof(Zrm_GPSLat_Detail)];
        set => this[nameof(Zrm_GPSLat_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GPSAltitude_Detail
    {
        get => (bool)this[nameof(Zrm_GPSAltitude_Detail)];
        set => this[nameof(Zrm_GPSAltitude_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GPSHdop_Detail
    {
        get => (bool)this[nameof(Zrm_GPSHdop_Detail)];
        set => this[nameof(Zrm_GPSHdop_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GPSSatCount_Detail
    {
        get => (bool)this[nameof(Zrm_GPSSatCount_Detail)];
        set => this[nameof(Zrm_GPSSatCount_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GPSIsValid_Detail
    {
        get => (bool)this[nameof(Zrm_GPSIsValid_Detail)];
        set => this[nameof(Zrm_GPSIsValid_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_InclinoX_Detail
    {
        get => (bool)this[nameof(Zrm_InclinoX_Detail)];
        set => this[nameof(Zrm_InclinoX_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_InclinoY_Detail
    {
        get => (bool)this[nameof(Zrm_InclinoY_Detail)];
        set => this[nameof(Zrm_InclinoY_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_CompassAzimut_Detail
    {
        get => (bool)this[nameof(Zrm_CompassAzimut_Detail)];
        set => this[nameof(Zrm_CompassAzimut_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_AirTemperature_Detail
    {
        get => (bool)this[nameof(Zrm_AirTemperature_Detail)];
        set => this[nameof(Zrm_AirTemperature_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue1Standard_Detail
    {
        get => (bool)this[nameof(Zrm_GeometryValue1Standard_Detail)];
        set => this[nameof(Zrm_GeometryValue1Standard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GeometryValue2Standard_Detail
    {
        get => (bool)this[nameof(Zrm_GeometryValue2Standard_Detail)];
        set => this[nameof(Zrm_GeometryValue2Standard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_GeometryValue3Standard_Detail
    {
        get => (bool)this[nameof(Zrm_GeometryValue3Standard_Detail)];
        set => this[nameof(Zrm_GeometryValue3Standard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrm_Picture_Detail
    {
        get => (bool)this[nameof(Zrm_Picture_Detail)];
        set => this[nameof(Zrm_Picture_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("41")]
    public double Detail_RowHeight_Zrm
    {
        get => (double)this[nameof(Detail_RowHeight_Zrm)];
        set => this[nameof(Detail_RowHeight_Zrm)] = value;
    }

    #endregion

    #region Zrs detail columns

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue1_Detail
    {
        get => (bool)this[nameof(Zrs_GeometryValue1_Detail)];
        set => this[nameof(Zrs_GeometryValue1_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue2_Detail
    {
        get => (bool)this[nameof(Zrs_GeometryValue2_Detail)];
        set => this[nameof(Zrs_GeometryValue2_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue3_Detail
    {
        get => (bool)this[nameof(Zrs_GeometryValue3_Detail)];
        set => this[nameof(Zrs_GeometryValue3_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Color_Detail
    {
        get => (bool)this[nameof(Zrs_Color_Detail)];
        set => this[nameof(Zrs_Color_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MeasurementNumber_Detail
    {
        get => (bool)this[nameof(Zrs_MeasurementNumber_Detail)];
        set => this[nameof(Zrs_MeasurementNumber_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_DateTime_Detail
    {
        get => (bool)this[nameof(Zrs_DateTime_Detail)];
        set => this[nameof(Zrs_DateTime_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_IsOnStandard_Detail
    {
        get => (bool)this[nameof(Zrs_IsOnStandard_Detail)];
        set => this[nameof(Zrs_IsOnStandard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_UserName_Detail
    {
        get => (bool)this[nameof(Zrs_UserName_Detail)];
        set => this[nameof(Zrs_UserName_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_AirHumidity_Detail
    {
        get => (bool)this[nameof(Zrs_AirHumidity_Detail)];
        set => this[nameof(Zrs_AirHumidity_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GPSLong_Detail
    {
        get => (bool)this[nameof(Zrs_GPSLong_Detail)];
        set => this[nameof(Zrs_GPSLong_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GPSLat_Detail
    {
        get => (bool)this[nameof(Zrs_GPSLat_Detail)];
        set => this[nameof(Zrs_GPSLat_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GPSAltitude_Detail
    {
        get => (bool)this[nameof(Zrs_GPSAltitude_Detail)];
        set => this[nameof(Zrs_GPSAltitude_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_GPSHdop_Detail
    {
        get => (bool)this[nameof(Zrs_GPSHdop_Detail)];
        set => this[nameof(Zrs_GPSHdop_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_GPSSatCount_Detail
    {
        get => (bool)this[nameof(Zrs_GPSSatCount_Detail)];
        set => this[nameof(Zrs_GPSSatCount_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Zrs_GPSIsValid_Detail
    {
        get => (bool)this[nameof(Zrs_GPSIsValid_Detail)];
        set => this[nameof(Zrs_GPSIsValid_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_AirTemperature_Detail
    {
        get => (bool)this[nameof(Zrs_AirTemperature_Detail)];
        set => this[nameof(Zrs_AirTemperature_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue1Standard_Detail
    {
        get => (bool)this[nameof(Zrs_GeometryValue1Standard_Detail)];
        set => this[nameof(Zrs_GeometryValue1Standard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue2Standard_Detail
    {
        get => (bool)this[nameof(Zrs_GeometryValue2Standard_Detail)];
        set => this[nameof(Zrs_GeometryValue2Standard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_GeometryValue3Standard_Detail
    {
        get => (bool)this[nameof(Zrs_GeometryValue3Standard_Detail)];
        set => this[nameof(Zrs_GeometryValue3Standard_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Picture_Detail
    {
        get => (bool)this[nameof(Zrs_Picture_Detail)];
        set => this[nameof(Zrs_Picture_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_EntranceAngle_Detail
    {
        get => (bool)this[nameof(Zrs_EntranceAngle_Detail)];
        set => this[nameof(Zrs_EntranceAngle_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_EntranceAngle2_Detail
    {
        get => (bool)this[nameof(Zrs_EntranceAngle2_Detail)];
        set => this[nameof(Zrs_EntranceAngle2_Detail)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("41")]
    public double Detail_RowHeight_Zrs
    {
        get => (double)this[nameof(Detail_RowHeight_Zrs)];
        set => this[nameof(Detail_RowHeight_Zrs)] = value;
    }

    #endregion

    #region Zrm info columns

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Location_Info
    {
        get => (bool)this[nameof(Zrm_Location_Info)];
        set => this[nameof(Zrm_Location_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Street_Info
    {
        get => (bool)this[nameof(Zrm_Street_Info)];
        set => this[nameof(Zrm_Street_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Position_Info
    {
        get => (bool)this[nameof(Zrm_Position_Info)];
        set => this[nameof(Zrm_Position_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Section_Info
    {
        get => (bool)this[nameof(Zrm_Section_Info)];
        set => this[nameof(Zrm_Section_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Direction_Info
    {
        get => (bool)this[nameof(Zrm_Direction_Info)];
        set => this[nameof(Zrm_Direction_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Line_Info
    {
        get => (bool)this[nameof(Zrm_Line_Info)];
        set => this[nameof(Zrm_Line_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Type_Info
    {
        get => (bool)this[nameof(Zrm_Type_Info)];
        set => this[nameof(Zrm_Type_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialManufacturer_Info
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialManufacturer_Info)];
        set => this[nameof(Zrm_MarkingMaterialManufacturer_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialProduct_Info
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialProduct_Info)];
        set => this[nameof(Zrm_MarkingMaterialProduct_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialCertificate_Info
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialCertificate_Info)];
        set => this[nameof(Zrm_MarkingMaterialCertificate_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_MarkingMaterialNumber_Info
    {
        get => (bool)this[nameof(Zrm_MarkingMaterialNumber_Info)];
        set => this[nameof(Zrm_MarkingMaterialNumber_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialBeads_Info
    {
        get => (bool)this[nameof(Zrm_GritMaterialBeads_Info)];
        set => this[nameof(Zrm_GritMaterialBeads_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialType_Info
    {
        get => (bool)this[nameof(Zrm_GritMaterialType_Info)];
        set => this[nameof(Zrm_GritMaterialType_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialMixture_Info
    {
        get => (bool)this[nameof(Zrm_GritMaterialMixture_Info)];
        set => this[nameof(Zrm_GritMaterialMixture_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GritMaterialNumber_Info
    {
        get => (bool)this[nameof(Zrm_GritMaterialNumber_Info)];
        set => this[nameof(Zrm_GritMaterialNumber_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialManufacturer_Info
    {
        get => (bool)this[nameof(Zrm_GripMaterialManufacturer_Info)];
        set => this[nameof(Zrm_GripMaterialManufacturer_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialProduct_Info
    {
        get => (bool)this[nameof(Zrm_GripMaterialProduct_Info)];
        set => this[nameof(Zrm_GripMaterialProduct_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialType_Info
    {
        get => (bool)this[nameof(Zrm_GripMaterialType_Info)];
        set => this[nameof(Zrm_GripMaterialType_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_GripMaterialNumber_Info
    {
        get => (bool)this[nameof(Zrm_GripMaterialNumber_Info)];
        set => this[nameof(Zrm_GripMaterialNumber_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrm_Remarks_Info
    {
        get => (bool)this[nameof(Zrm_Remarks_Info)];
        set => this[nameof(Zrm_Remarks_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("41")]
    public double Info_RowHeight_Zrm
    {
        get => (double)this[nameof(Info_RowHeight_Zrm)];
        set => this[nameof(Info_RowHeight_Zrm)] = value;
    }

    #endregion

    #region Zrs info columns

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Location_Info
    {
        get => (bool)this[nameof(Zrs_Location_Info)];
        set => this[nameof(Zrs_Location_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Street_Info
    {
        get => (bool)this[nameof(Zrs_Street_Info)];
        set => this[nameof(Zrs_Street_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Position_Info
    {
        get => (bool)this[nameof(Zrs_Position_Info)];
        set => this[nameof(Zrs_Position_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Section_Info
    {
        get => (bool)this[nameof(Zrs_Section_Info)];
        set => this[nameof(Zrs_Section_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Direction_Info
    {
        get => (bool)this[nameof(Zrs_Direction_Info)];
        set => this[nameof(Zrs_Direction_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Type_Info
    {
        get => (bool)this[nameof(Zrs_Type_Info)];
        set => this[nameof(Zrs_Type_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialManufacturer_Info
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialManufacturer_Info)];
        set => this[nameof(Zrs_MarkingMaterialManufacturer_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialProduct_Info
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialProduct_Info)];
        set => this[nameof(Zrs_MarkingMaterialProduct_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialCertificate_Info
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialCertificate_Info)];
        set => this[nameof(Zrs_MarkingMaterialCertificate_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_MarkingMaterialNumber_Info
    {
        get => (bool)this[nameof(Zrs_MarkingMaterialNumber_Info)];
        set => this[nameof(Zrs_MarkingMaterialNumber_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Remarks_Info
    {
        get => (bool)this[nameof(Zrs_Remarks_Info)];
        set => this[nameof(Zrs_Remarks_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_SignName_Info
    {
        get => (bool)this[nameof(Zrs_SignName_Info)];
        set => this[nameof(Zrs_SignName_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_OrderNumber_Info
    {
        get => (bool)this[nameof(Zrs_OrderNumber_Info)];
        set => this[nameof(Zrs_OrderNumber_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Format_Info
    {
        get => (bool)this[nameof(Zrs_Format_Info)];
        set => this[nameof(Zrs_Format_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_Condition_Info
    {
        get => (bool)this[nameof(Zrs_Condition_Info)];
        set => this[nameof(Zrs_Condition_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zrs_SignCode_Info
    {
        get => (bool)this[nameof(Zrs_SignCode_Info)];
        set => this[nameof(Zrs_SignCode_Info)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("41")]
    public double Info_RowHeight_Zrs
    {
        get => (double)this[nameof(Info_RowHeight_Zrs)];
        set => this[nameof(Info_RowHeight_Zrs)] = value;
    }

    #endregion

    #region Profiles

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("63ca9886-87c9-473b-8deb-51f14b390ae1")]
    public Guid Profile_Zrm_0
    {
        get => (Guid)this[nameof(Profile_Zrm_0)];
        set => this[nameof(Profile_Zrm_0)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("63ca9886-87c9-473b-8deb-51f14b390ae1")]
    public Guid Profile_Zrm_1
    {
        get => (Guid)this[nameof(Profile_Zrm_1)];
        set => this[nameof(Profile_Zrm_1)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("63ca9886-87c9-473b-8deb-51f14b390ae1")]
    public Guid Profile_Zrm_2
    {
        get => (Guid)this[nameof(Profile_Zrm_2)];
        set => this[nameof(Profile_Zrm_2)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("63ca9886-87c9-473b-8deb-51f14b390ae1")]
    public Guid Profile_Zrs_0
    {
        get => (Guid)this[nameof(Profile_Zrs_0)];
        set => this[nameof(Profile_Zrs_0)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("63ca9886-87c9-473b-8deb-51f14b390ae1")]
    public Guid Profile_Zrs_1
    {
        get => (Guid)this[nameof(Profile_Zrs_1)];
        set => this[nameof(Profile_Zrs_1)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("63ca9886-87c9-473b-8deb-51f14b390ae1")]
    public Guid Profile_Zrs_2
    {
        get => (Guid)this[nameof(Profile_Zrs_2)];
        set => this[nameof(Profile_Zrs_2)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
    public int MapDefaultGeometryZrm
    {
        get => (int)this[nameof(MapDefaultGeometryZrm)];
        set => this[nameof(MapDefaultGeometryZrm)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
    public int MapDefaultGeometryZrs
    {
        get => (int)this[nameof(MapDefaultGeometryZrs)];
        set => this[nameof(MapDefaultGeometryZrs)] = value;
    }

    #endregion

    #region Copy and USB

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("c:\\")]
    public string Copy_LastFolder
    {
        get => (string)this[nameof(Copy_LastFolder)];
        set => this[nameof(Copy_LastFolder)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool USB_AutoOpen
    {
        get => (bool)this[nameof(USB_AutoOpen)];
        set => this[nameof(USB_AutoOpen)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool USB_AllowDirectAccess
    {
        get => (bool)this[nameof(USB_AllowDirectAccess)];
        set => this[nameof(USB_AllowDirectAccess)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("3")]
    public int DecimalSeparatorUnit
    {
        get => (int)this[nameof(DecimalSeparatorUnit)];
        set => this[nameof(DecimalSeparatorUnit)] = value;
    }

    #endregion

    #region Zdr data columns

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Position
    {
        get => (bool)this[nameof(Zdr_Position)];
        set => this[nameof(Zdr_Position)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Date
    {
        get => (bool)this[nameof(Zdr_Date)];
        set => this[nameof(Zdr_Date)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Color
    {
        get => (bool)this[nameof(Zdr_Color)];
        set => this[nameof(Zdr_Color)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Rl
    {
        get => (bool)this[nameof(Zdr_Rl)];
        set => this[nameof(Zdr_Rl)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_RlMax
    {
        get => (bool)this[nameof(Zdr_RlMax)];
        set => this[nameof(Zdr_RlMax)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_RlMin
    {
        get => (bool)this[nameof(Zdr_RlMin)];
        set => this[nameof(Zdr_RlMin)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_RlStdDev
    {
        get => (bool)this[nameof(Zdr_RlStdDev)];
        set => this[nameof(Zdr_RlStdDev)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_RlPass
    {
        get => (bool)this[nameof(Zdr_RlPass)];
        set => this[nameof(Zdr_RlPass)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Dc
    {
        get => (bool)this[nameof(Zdr_Dc)];
        set => this[nameof(Zdr_Dc)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Temperature
    {
        get => (bool)this[nameof(Zdr_Temperature)];
        set => this[nameof(Zdr_Temperature)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Humidity
    {
        get => (bool)this[nameof(Zdr_Humidity)];
        set => this[nameof(Zdr_Humidity)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Speed
    {
        get => (bool)this[nameof(Zdr_Speed)];
        set => this[nameof(Zdr_Speed)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Reference
    {
        get => (bool)this[nameof(Zdr_Reference)];
        set => this[nameof(Zdr_Reference)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_Marker
    {
        get => (bool)this[nameof(Zdr_Marker)];
        set => this[nameof(Zdr_Marker)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_NrImages
    {
        get => (bool)this[nameof(Zdr_NrImages)];
        set => this[nameof(Zdr_NrImages)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_NrSpeech
    {
        get => (bool)this[nameof(Zdr_NrSpeech)];
        set => this[nameof(Zdr_NrSpeech)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_StartPosition
    {
        get => (bool)this[nameof(Zdr_StartPosition)];
        set => this[nameof(Zdr_StartPosition)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
    public bool Zdr_EndPosition
    {
        get => (bool)this[nameof(Zdr_EndPosition)];
        set => this[nameof(Zdr_EndPosition)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("41")]
    public double Data_RowHeight_Zdr
    {
        get => (double)this[nameof(Data_RowHeight_Zdr)];
        set => this[nameof(Data_RowHeight_Zdr)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("63ca9886-87c9-473b-8deb-51f14b390ae1")]
    public Guid Profile_Zdr
    {
        get => (Guid)this[nameof(Profile_Zdr)];
        set => this[nameof(Profile_Zdr)] = value;
    }

    #endregion

    #region Report

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
    public bool Report_AddLogo
    {
        get => (bool)this[nameof(Report_AddLogo)];
        set => this[nameof(Report_AddLogo)] = value;
    }

    [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
    public string Report_Logo
    {
        get => (string)this[nameof(Report_Logo)];
        set => this[nameof(Report_Logo)] = value;
    }

    #endregion
}
