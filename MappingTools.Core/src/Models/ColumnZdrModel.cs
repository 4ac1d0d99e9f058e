/*
 * Holds on/off flags that a view can bind to, one flag per column, in two classes. ColumnsZdr
 * keeps eighteen flags in private fields. Each of its properties raises a PropertyChanged event,
 * supplied by ObservableObject, only when the value really changes. ColumnsZdrReportMeta keeps
 * seventeen flags as plain auto-properties. Those raise no event when they are set. Nothing is
 * shared between the two classes, and neither needs its members set in any order.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;
/// <summary>
/// Every flag is independent of the others: setting one never reads or changes another, so any mix
/// of true and false values is allowed.
/// </summary>
public class ColumnsZdr : ObservableObject
{
    /// <summary>
    /// Backing fields start as false, so a new instance has every column switched off until a
    /// caller or binding sets it.
    /// </summary>
    private bool _zdrColor;
    private bool _zdrPosition;
    private bool _zdrDate;
    private bool _zdrRl;
    private bool _zdrRlMax;
    private bool _zdrRlMin;
    private bool _zdrRlStdDev;
    private bool _zdrRlPass;
    private bool _zdrTemperature;
    private bool _zdrHumidity;
    private bool _zdrSpeed;
    private bool _zdrReference;
    private bool _zdrMarker;
    private bool _zdrNrImages;
    private bool _zdrNrSpeech;
    private bool _zdrStartPosition;
    private bool _zdrEndPosition;
    private bool _zdrDc;

    /// <summary>
    /// Each setter returns early when the new value equals the stored one. Only a real change
    /// stores the value and calls OnPropertyChanged with nameof the property. For example, false to
    /// true raises one event, and setting true again raises none. This keeps two-way bindings from
    /// reacting to writes that change nothing. Because nameof follows renames, the event name
    /// always matches the property name a binding uses.
    /// </summary>
    public bool Zdr_Color { get => _zdrColor; set { if (value == _zdrColor) return; _zdrColor = value; OnPropertyChanged(nameof(Zdr_Color)); } }
    public bool Zdr_Position { get => _zdrPosition; set { if (value == _zdrPosition) return; _zdrPosition = value; OnPropertyChanged(nameof(Zdr_Position)); } }
    public bool Zdr_Date { get => _zdrDate; set { if (value == _zdrDate) return; _zdrDate = value; OnPropertyChanged(nameof(Zdr_Date)); } }
    public bool Zdr_Rl { get => _zdrRl; set { if (value == _zdrRl) return; _zdrRl = value; OnPropertyChanged(nameof(Zdr_Rl)); } }
    public bool Zdr_RlMax { get => _zdrRlMax; set { if (value == _zdrRlMax) return; _zdrRlMax = value; OnPropertyChanged(nameof(Zdr_RlMax)); } }
    public bool Zdr_RlMin { get => _zdrRlMin; set { if (value == _zdrRlMin) return; _zdrRlMin = value; OnPropertyChanged(nameof(Zdr_RlMin)); } }
    public bool Zdr_RlStdDev { get => _zdrRlStdDev; set { if (value == _zdrRlStdDev) return; _zdrRlStdDev = value; OnPropertyChanged(nameof(Zdr_RlStdDev)); } }
    public bool Zdr_RlPass { get => _zdrRlPass; set { if (value == _zdrRlPass) return; _zdrRlPass = value; OnPropertyChanged(nameof(Zdr_RlPass)); } }
    public bool Zdr_Temperature { get => _zdrTemperature; set { if (value == _zdrTemperature) return; _zdrTemperature = value; OnPropertyChanged(nameof(Zdr_Temperature)); } }
    public bool Zdr_Humidity { get => _zdrHumidity; set { if (value == _zdrHumidity) return; _zdrHumidity = value; OnPropertyChanged(nameof(Zdr_Humidity)); } }
    public bool Zdr_Speed { get => _zdrSpeed; set { if (value == _zdrSpeed) return; _zdrSpeed = value; OnPropertyChanged(nameof(Zdr_Speed)); } }
    public bool Zdr_Reference { get => _zdrReference; set { if (value == _zdrReference) return; _zdrReference = value; OnPropertyChanged(nameof(Zdr_Reference)); } }
    public bool Zdr_Marker { get => _zdrMarker; set { if (value == _zdrMarker) return; _zdrMarker = value; OnPropertyChanged(nameof(Zdr_Marker)); } }
    public bool Zdr_NrImages { get => _zdrNrImages; set { if (value == _zdrNrImages) return; _zdrNrImages = value; OnPropertyChanged(nameof(Zdr_NrImages)); } }
    public bool Zdr_NrSpeech { get => _zdrNrSpeech; set { if (value == _zdrNrSpeech) return; _zdrNrSpeech = value; OnPropertyChanged(nameof(Zdr_NrSpeech)); } }
    public bool Zdr_StartPosition { get => _zdrStartPosition; set { if (value == _zdrStartPosition) return; _zdrStartPosition = value; OnPropertyChanged(nameof(Zdr_StartPosition)); } }
    public bool Zdr_EndPosition { get => _zdrEndPosition; set { if (value == _zdrEndPosition) return; _zdrEndPosition = value; OnPropertyChanged(nameof(Zdr_EndPosition)); } }
    public bool Zdr_Dc { get => _zdrDc; set { if (value == _zdrDc) return; _zdrDc = value; OnPropertyChanged(nameof(Zdr_Dc)); } }
}

/// <summary>
/// These members are auto-properties, so assigning them never calls OnPropertyChanged even though
/// the class derives from ObservableObject. A view bound to one of them shows a value changed in
/// code only when it reads the property again.
/// </summary>
public class ColumnsZdrReportMeta : ObservableObject
{
	/// <summary>
	/// Each flag defaults to false, and there is no equality guard or other logic between callers
	/// and the stored value.
	/// </summary>
	public bool Region { get; set; }
	public bool Street { get; set; }
	public bool Direction { get; set; }
	public bool StartPosition { get; set; }
	public bool Interval { get; set; }
	public bool Line { get; set; }
	public bool Side { get; set; }
	public bool Driver { get; set; }
	public bool Comment { get; set; }
	public bool OrderDate { get; set; }
	public bool ClientName { get; set; }
	public bool OrderID { get; set; }
	public bool RetroGrabberVersion { get; set; }
	public bool MKFirmware { get; set; }
	public bool TotalLength { get; set; }
	public bool MeasuredDistance { get; set; }
	public bool OverallAverageRl { get; set; }
}
