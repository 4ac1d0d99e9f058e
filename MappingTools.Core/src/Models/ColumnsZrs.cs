/*
 * Holds a fixed set of thirty-seven independent on/off flags. Each flag is stored in a private
 * bool and exposed through a matching public property whose setter raises a change notification.
 * Every setter follows the same steps: compare, store, then notify under the property's own name.
 * As a result, subscribers to the inherited PropertyChanged event see each real change exactly
 * once. No flag reads or changes another, there is no constructor, and no order of calls is
 * required; a fresh instance starts with every flag false.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

/// <summary>
/// ObservableObject supplies the PropertyChanged event and the OnPropertyChanged helper that every
/// setter below calls; the class adds no state beyond the flag fields.
/// </summary>
public class ColumnsZrs : ObservableObject
{
    /// <summary>
    /// The backing fields have no initializer, so each starts at the bool default of false; a
    /// consumer that wants a flag on must set its property after construction.
    /// </summary>
    private bool _zrsGeometryValue1;
    private bool _zrsGeometryValue2;
    private bool _zrsGeometryValue3;
    private bool _zrsColor;
    private bool _zrsMeasurementCount;
    private bool _zrsSerial;
    private bool _zrsDateTime;
    private bool _zrsIsOnStandard;
    private bool _zrsUserName;
    private bool _zrsAirHumidity;
    private bool _zrsGpsLong;
    private bool _zrsGpsLat;
    private bool _zrsGpsAltitude;
    private bool _zrsGpsHdop;
    private bool _zrsGpsSatCount;
    private bool _zrsGpsIsValid;
    private bool _zrsAirTemperature;
    private bool _zrsGeometryValue1Standard;
    private bool _zrsGeometryValue2Standard;
    private bool _zrsGeometryValue3Standard;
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
    private bool _zrsPicture;
    private bool _zrsCondition;
    private bool _zrsSignCode;

    public bool Zrs_GeometryValue1
    {
        get => _zrsGeometryValue1;
        set
        {
            // Returning early when the value is unchanged keeps PropertyChanged silent for writes
            // that change nothing. Without it, a two-way binding that writes back the same value
            // would raise a notification each time and refresh its dependents needlessly. Example:
            // setting true twice in a row raises one event, not two.
            if (value == _zrsGeometryValue1) return;
            // The field is stored before notifying, so a handler that reads Zrs_GeometryValue1
            // inside the PropertyChanged callback already sees the new value.
            _zrsGeometryValue1 = value;
            // nameof yields the public property name, which is what bindings match against;
            // passing the field name instead would leave bound listeners unaware of the change.
            OnPropertyChanged(nameof(Zrs_GeometryValue1));
        }
    }

    public bool Zrs_GeometryValue2
    {
        get => _zrsGeometryValue2;
        set
        {
            if (value == _zrsGeometryValue2) return;
            _zrsGeometryValue2 = value;
            OnPropertyChanged(nameof(Zrs_GeometryValue2));
        }
    }

    public bool Zrs_GeometryValue3
    {
        get => _zrsGeometryValue3;
        set
        {
            if (value == _zrsGeometryValue3) return;
            _zrsGeometryValue3 = value;
            OnPropertyChanged(nameof(Zrs_GeometryValue3));
        }
    }

    public bool Zrs_Color
    {
        get => _zrsColor;
        set
        {
            if (value == _zrsColor) return;
            _zrsColor = value;
            OnPropertyChanged(nameof(Zrs_Color));
        }
    }

    public bool Zrs_MeasurementCount
    {
        get => _zrsMeasurementCount;
        set
        {
            if (value == _zrsMeasurementCount) return;
            _zrsMeasurementCount = value;
            OnPropertyChanged(nameof(Zrs_MeasurementCount));
        }
    }

    public bool Zrs_Serial
    {
        get => _zrsSerial;
        set
        {
            if (value == _zrsSerial) return;
            _zrsSerial = value;
            OnPropertyChanged(nameof(Zrs_Serial));
        }
    }

    /// <summary>
    /// Because every flag uses the same guard, writing false to a flag that was never set does
    /// nothing at all, since false is already its starting value.
    /// </summary>
    public bool Zrs_DateTime
    {
        get => _zrsDateTime;
        set
        {
            if (value == _zrsDateTime) return;
            _zrsDateTime = value;
            OnPropertyChanged(nameof(Zrs_DateTime));
        }
    }

    /// <summary>
    /// This flag is stored on its own and is not derived from the three Zrs_GeometryValue…Standard
    /// flags further down; changing any of them leaves it untouched.
    /// </summary>
    public bool Zrs_IsOnStandard
    {
        get => _zrsIsOnStandard;
        set
        {
            if (value == _zrsIsOnStandard) return;
            _zrsIsOnStandard = value;
            OnPropertyChanged(nameof(Zrs_IsOnStandard));
        }
    }

    public bool Zrs_UserName
    {
        get => _zrsUserName;
        set
        {
            if (value == _zrsUserName) return;
            _zrsUserName = value;
            OnPropertyChanged(nameof(Zrs_UserName));
        }
    }

    public bool Zrs_AirHumidity
    {
        get => _zrsAirHumidity;
        set
        {
            if (value == _zrsAirHumidity) return;
            _zrsAirHumidity = value;
            OnPropertyChanged(nameof(Zrs_AirHumidity));
        }
    }

    /// <summary>
    /// The property spells GPS in capitals while its field uses Gps. The event carries the property
    /// spelling, so a subscriber filtering on PropertyName must compare against "Zrs_GPSLong".
    /// </summary>
    public bool Zrs_GPSLong
    {
        get => _zrsGpsLong;
        set
        {
            if (value == _zrsGpsLong) return;
            _zrsGpsLong = value;
            OnPropertyChanged(nameof(Zrs_GPSLong));
        }
    }

    public bool Zrs_GPSLat
    {
        get => _zrsGpsLat;
        set
        {
            if (value == _zrsGpsLat) return;
            _zrsGpsLat = value;
            OnPropertyChanged(nameof(Zrs_GPSLat));
        }
    }

    public bool Zrs_GPSAltitude
    {
        get => _zrsGpsAltitude;
        set
        {
            if (value == _zrsGpsAltitude) return;
            _zrsGpsAltitude = value;
            OnPropertyChanged(nameof(Zrs_GPSAltitude));
        }
    }

    public bool Zrs_GPSHdop
    {
        get => _zrsGpsHdop;
        set
        {
            if (value == _zrsGpsHdop) return;
            _zrsGpsHdop = value;
            OnPropertyChanged(nameof(Zrs_GPSHdop));
        }
    }

    public bool Zrs_GPSSatCount
    {
        get => _zrsGpsSatCount;
        set
        {
            if (value == _zrsGpsSatCount) return;
            _zrsGpsSatCount = value;
            OnPropertyChanged(nameof(Zrs_GPSSatCount));
        }
    }

    /// <summary>
    /// Like every flag here, this is a plain bool with no link to the other GPS flags; turning it
    /// off leaves Zrs_GPSLong, Zrs_GPSLat and the rest as they were.
    /// </summary>
    public bool Zrs_GPSIsValid
    {
        get => _zrsGpsIsValid;
        set
        {
            if (value == _zrsGpsIsValid) return;
            _zrsGpsIsValid = value;
            OnPropertyChanged(nameof(Zrs_GPSIsValid));
        }
    }

    public bool Zrs_AirTemperature
    {
        get => _zrsAirTemperature;
        set
        {
            if (value == _zrsAirTemperature) return;
            _zrsAirTemperature = value;
            OnPropertyChanged(nameof(Zrs_AirTemperature));
        }
    }

    /// <summary>
    /// The Standard flags are separate from the three plain geometry flags. Setting
    /// Zrs_GeometryValue1Standard neither reads nor changes Zrs_GeometryValue1, and it raises only
    /// its own notification.
    /// </summary>
    public bool Zrs_GeometryValue1Standard
    {
        get => _zrsGeometryValue1Standard;
        set
        {
            if (value == _zrsGeometryValue1Standard) return;
            _zrsGeometryValue1Standard = value;
            OnPropertyChanged(nameof(Zrs_GeometryValue1Standard));
        }
    }

    public bool Zrs_GeometryValue2Standard
    {
        get => _zrsGeometryValue2Standard;
        set
        {
            if (value == _zrsGeometryValue2Standard) return;
            _zrsGeometryValue2Standard = value;
            OnPropertyChanged(nameof(Zrs_GeometryValue2Standard));
        }
    }

    public bool Zrs_GeometryValue3Standard
    {
        get => _zrsGeometryValue3Standard;
        set
        {
            if (value == _zrsGeometryValue3Standard) return;
            _zrsGeometryValue3Standard = value;
            OnPropertyChanged(nameof(Zrs_GeometryValue3Standard));
        }
    }

    /// <summary>
    /// The notification is raised synchronously on the thread that performs the assignment, so a
    /// handler that does heavy work delays the setter's return.
    /// </summary>
    public bool Zrs_Location
    {
        get => _zrsLocation;
        set
        {
            if (value == _zrsLocation) return;
            _zrsLocation = value;
            OnPropertyChanged(nameof(Zrs_Location));
        }
    }

    public bool Zrs_Street
    {
        get => _zrsStreet;
        set
        {
            if (value == _zrsStreet) return;
            _zrsStreet = value;
            OnPropertyChanged(nameof(Zrs_Street));
        }
    }

    public bool Zrs_Position
    {
        get => _zrsPosition;
        set
        {
            if (value == _zrsPosition) return;
            _zrsPosition = value;
            OnPropertyChanged(nameof(Zrs_Position));
        }
    }

    public bool Zrs_Section
    {
        get => _zrsSection;
        set
        {
            if (value == _zrsSection) return;
            _zrsSection = value;
            OnPropertyChanged(nameof(Zrs_Section));
        }
    }

    public bool Zrs_Direction
    {
        get => _zrsDirection;
        set
        {
            if (value == _zrsDirection) return;
            _zrsDirection = value;
            OnPropertyChanged(nameof(Zrs_Direction));
        }
    }

    public bool Zrs_Type
    {
        get => _zrsType;
        set
        {
            if (value == _zrsType) return;
            _zrsType = value;
            OnPropertyChanged(nameof(Zrs_Type));
        }
    }

    /// <summary>
    /// The four MarkingMaterial flags likewise stand alone. Enabling all of them takes four
    /// assignments and produces four separate PropertyChanged events, one per property.
    /// </summary>
    public bool Zrs_MarkingMaterialManufacturer
    {
        get => _zrsMarkingMaterialManufacturer;
        set
        {
            if (value == _zrsMarkingMaterialManufacturer) return;
            _zrsMarkingMaterialManufacturer = value;
            OnPropertyChanged(nameof(Zrs_MarkingMaterialManufacturer));
        }
    }

    public bool Zrs_MarkingMaterialProduct
    {
        get => _zrsMarkingMaterialProduct;
        set
        {
            if (value == _zrsMarkingMaterialProduct) return;
            _zrsMarkingMaterialProduct = value;
            OnPropertyChanged(nameof(Zrs_MarkingMaterialProduct));
        }
    }

    public bool Zrs_MarkingMaterialCertificate
    {
        get => _zrsMarkingMaterialCertificate;
        set
        {
            if (value == _zrsMarkingMaterialCertificate) return;
            _zrsMarkingMaterialCertificate = value;
            OnPropertyChanged(nameof(Zrs_MarkingMaterialCertificate));
        }
    }

    public bool Zrs_MarkingMaterialNumber
    {
        get => _zrsMarkingMaterialNumber;
        set
        {
            if (value == _zrsMarkingMaterialNumber) return;
            _zrsMarkingMaterialNumber = value;
            OnPropertyChanged(nameof(Zrs_MarkingMaterialNumber));
        }
    }

    public bool Zrs_Remarks
    {
        get => _zrsRemarks;
        set
        {
            if (value == _zrsRemarks) return;
            _zrsRemarks = value;
            OnPropertyChanged(nameof(Zrs_Remarks));
        }
    }

    public bool Zrs_SignName
    {
        get => _zrsSignName;
        set
        {
            if (value == _zrsSignName) return;
            _zrsSignName = value;
            OnPropertyChanged(nameof(Zrs_SignName));
        }
    }

    /// <summary>
    /// Reading any property never raises an event; only a setter that actually changes the stored
    /// value does.
    /// </summary>
    public bool Zrs_OrderNumber
    {
        get => _zrsOrderNumber;
        set
        {
            if (value == _zrsOrderNumber) return;
            _zrsOrderNumber = value;
            OnPropertyChanged(nameof(Zrs_OrderNumber));
        }
    }

    public bool Zrs_Format
    {
        get => _zrsFormat;
        set
        {
            if (value == _zrsFormat) return;
            _zrsFormat = value;
            OnPropertyChanged(nameof(Zrs_Format));
        }
    }

    public bool Zrs_Picture
    {
        get => _zrsPicture;
        set
        {
            if (value == _zrsPicture) return;
            _zrsPicture = value;
            OnPropertyChanged(nameof(Zrs_Picture));
        }
    }

    public bool Zrs_Condition
    {
        get => _zrsCondition;
        set
        {
            if (value == _zrsCondition) return;
            _zrsCondition = value;
            OnPropertyChanged(nameof(Zrs_Condition));
        }
    }

    /// <summary>
    /// This is the last of the thirty-seven flags. Adding another means a new backing field plus a
    /// property that repeats the compare, store and notify steps, with nameof pointing at the new
    /// property so the event name matches.
    /// </summary>
    public bool Zrs_SignCode
    {
        get => _zrsSignCode;
        set
        {
            if (value == _zrsSignCode) return;
            _zrsSignCode = value;
            OnPropertyChanged(nameof(Zrs_SignCode));
        }
    }
}
