/*
 * Holds sixteen on/off column flags for a view to bind to. Each property wraps a private field and
 * compares the incoming value with the stored one. It stores the value and raises PropertyChanged
 * through ObservableObject only when they differ, so listeners hear about real changes only. The
 * flags never read or change each other, and callers may set them in any order.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;
/// <summary>
/// A new instance has all sixteen flags false, because bool fields default to false and no
/// constructor sets them.
/// </summary>
public class ColumnsInfoZrs : ObservableObject
{
	/// <summary>
	/// Each field is read and written only through its matching Zrs_ property, so the change
	/// notification cannot be skipped from outside the class.
	/// </summary>
	private bool _zrsLocation;
	private bool _zrsStreet;
	private bool _zrsPosition;
	private bool _zrsSection;
	private bool _zrsDirection;
	private bool _zrsType;
	private bool _zrsMarkingMaterialManufacturer;
	private bool _zrsMarkingMaterialProduct;
	private bool _zrsMarkingMaterialCertificate;
	private bool _zrsMarkingMaterialNumber;
	private bool _zrsRemarks;
	private bool _zrsSignName;
	private bool _zrsOrderNumber;
	private bool _zrsFormat;
	private bool _zrsCondition;
	private bool _zrsSignCode;

	/// <summary>
	/// For example, setting Zrs_Location from false to true stores true and raises one
	/// PropertyChanged named "Zrs_Location". Setting it to true again stops at the guard, with no
	/// event.
	/// </summary>
	public bool Zrs_Location { get => _zrsLocation; set { if (value == _zrsLocation) return; _zrsLocation = value; OnPropertyChanged(nameof(Zrs_Location)); } }
	public bool Zrs_Street { get => _zrsStreet; set { if (value == _zrsStreet) return; _zrsStreet = value; OnPropertyChanged(nameof(Zrs_Street)); } }
	public bool Zrs_Position { get => _zrsPosition; set { if (value == _zrsPosition) return; _zrsPosition = value; OnPropertyChanged(nameof(Zrs_Position)); } }
	public bool Zrs_Section { get => _zrsSection; set { if (value == _zrsSection) return; _zrsSection = value; OnPropertyChanged(nameof(Zrs_Section)); } }
	public bool Zrs_Direction { get => _zrsDirection; set { if (value == _zrsDirection) return; _zrsDirection = value; OnPropertyChanged(nameof(Zrs_Direction)); } }
	public bool Zrs_Type { get => _zrsType; set { if (value == _zrsType) return; _zrsType = value; OnPropertyChanged(nameof(Zrs_Type)); } }
	/// <summary>
	/// The four marking-material flags are separate fields; turning on one leaves the other three
	/// as they were.
	/// </summary>
	public bool Zrs_MarkingMaterialManufacturer { get => _zrsMarkingMaterialManufacturer; set { if (value == _zrsMarkingMaterialManufacturer) return; _zrsMarkingMaterialManufacturer = value; OnPropertyChanged(nameof(Zrs_MarkingMaterialManufacturer)); } }
	public bool Zrs_MarkingMaterialProduct { get => _zrsMarkingMaterialProduct; set { if (value == _zrsMarkingMaterialProduct) return; _zrsMarkingMaterialProduct = value; OnPropertyChanged(nameof(Zrs_MarkingMaterialProduct)); } }
	public bool Zrs_MarkingMaterialCertificate { get => _zrsMarkingMaterialCertificate; set { if (value == _zrsMarkingMaterialCertificate) return; _zrsMarkingMaterialCertificate = value; OnPropertyChanged(nameof(Zrs_MarkingMaterialCertificate)); } }
	public bool Zrs_MarkingMaterialNumber { get => _zrsMarkingMaterialNumber; set { if (value == _zrsMarkingMaterialNumber) return; _zrsMarkingMaterialNumber = value; OnPropertyChanged(nameof(Zrs_MarkingMaterialNumber)); } }
	public bool Zrs_Remarks { get => _zrsRemarks; set { if (value == _zrsRemarks) return; _zrsRemarks = value; OnPropertyChanged(nameof(Zrs_Remarks)); } }
	public bool Zrs_SignName { get => _zrsSignName; set { if (value == _zrsSignName) return; _zrsSignName = value; OnPropertyChanged(nameof(Zrs_SignName)); } }
	public bool Zrs_OrderNumber { get => _zrsOrderNumber; set { if (value == _zrsOrderNumber) return; _zrsOrderNumber = value; OnPropertyChanged(nameof(Zrs_OrderNumber)); } }
	public bool Zrs_Format { get => _zrsFormat; set { if (value == _zrsFormat) return; _zrsFormat = value; OnPropertyChanged(nameof(Zrs_Format)); } }
	public bool Zrs_Condition { get => _zrsCondition; set { if (value == _zrsCondition) return; _zrsCondition = value; OnPropertyChanged(nameof(Zrs_Condition)); } }
	/// <summary>
	/// The event name comes from nameof, so a binding must use the exact property name, including
	/// the prefix and underscore.
	/// </summary>
	public bool Zrs_SignCode { get => _zrsSignCode; set { if (value == _zrsSignCode) return; _zrsSignCode = value; OnPropertyChanged(nameof(Zrs_SignCode)); } }
}
