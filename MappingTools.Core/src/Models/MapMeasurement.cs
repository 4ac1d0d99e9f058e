using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace MappingTools.Core.Models;

/// <summary>
/// View model for toggleable measurements on the map
/// </summary>
public class MapMeasurement : ObservableObject
{
    private bool _isSelected;
    private int _zIndex;

    public Guid MeasurementID { get; set; }

    public double? GeometryValue { get; set; }

    public string BackgroundColor { get; set; }

    public string ForegroundColor { get; set; }

    /// <summary>
    /// Gets or sets whether this measurement is currently selected/active
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (value == _isSelected) return;
            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    /// <summary>
    /// Gets or sets the z-index for layering markers on top of each other
    /// </summary>
    public int ZIndex
    {
        get => _zIndex;
        set
        {
            if (value == _zIndex) return;
            _zIndex = value;
            OnPropertyChanged(nameof(ZIndex));
        }
    }

    /// <summary>
    /// Gets or sets the order/number label for this measurement (1, 2, 3, etc.)
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// Gets or sets the GPS longitude coordinate
    /// </summary>
    public double? GPSLong { get; set; }

    /// <summary>
    /// Gets or sets the GPS latitude coordinate
    /// </summary>
    public double? GPSLat { get; set; }

    /// <summary>
    /// Each instance gets a fresh MeasurementID, so two new markers never share an identity unless
    /// it is overwritten.
    /// </summary>
    public MapMeasurement()
    {
        MeasurementID = Guid.NewGuid();
        GeometryValue = null;
        // Default colours are black background with white text.
        BackgroundColor = "#000000"; // Black
        ForegroundColor = "#FFFFFF"; // White
        IsSelected = false; // Default to not selected
        // Coordinates start at 0 rather than null, so an unpositioned marker sits at 0,0 unless
        // GPS values are assigned.
        GPSLat = 0;
        GPSLong = 0;
        ZIndex = 0;
    }
}
