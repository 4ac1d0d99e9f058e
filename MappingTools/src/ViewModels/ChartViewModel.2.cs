using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using Microsoft.Extensions.Logging;

namespace MappingTools.ViewModels;

/// <summary>
/// ViewModel for the Quality Chart component that visualizes RL values per measurement position.
/// </summary>
public partial class ChartViewModel : BaseViewModel
{
    private readonly ILogger<ChartViewModel> _logger;
    private readonly ISettingsService _settingsService;
    private readonly IColumnHelperService _columnHelperService;
    private readonly IProfileService _profileService;

    [ObservableProperty]
    private ObservableCollection<ChartDataPoint> _chartData;

    [ObservableProperty]
    private ChartDataPoint _selectedDataPoint;

    [ObservableProperty]
    private string _xAxisTitle;

    [ObservableProperty]
    private string _yAxisTitle;

    [ObservableProperty]
    private int _xAxisLabelInterval = 10; // Default fallback

    [ObservableProperty]
    private int _yAxisMajorStep = 5; // Default fallback

    /// <summary>
    /// Used for label count before the first UpdateChartHeight call; 400px gives the maximum of 8 Y
    /// labels.
    /// </summary>
    [ObservableProperty]
    private double _chartHeight = 400.0; // Track the actual chart display height

    /// <summary>
    /// MinValue lets the first height update pass the throttle.
    /// </summary>
    private DateTime _lastHeightUpdate = DateTime.MinValue;

    [ObservableProperty]
    private double _minY;

    [ObservableProperty]
    private double _maxY;

    [ObservableProperty]
    private bool _useProfileColors;

    [ObservableProperty]
    private bool _showLegend;

    [ObservableProperty]
    private bool _showRLPassLine;

    [ObservableProperty]
    private double? _rLPassValue;

    [ObservableProperty]
    private bool _isChartVisible;

    [ObservableProperty]
    private bool _hasNoData;

    [ObservableProperty]
    private Brush _chartFillBrush;

    [ObservableProperty]
    private Brush _chartStrokeBrush;

    [ObservableProperty]
    private string _selectedPositionLabel;

    [ObservableProperty]
    private double? _selectedRLValue;

    [ObservableProperty]
    private bool _hasSelectedPoint;

    public ChartViewModel(
        ILogger<ChartViewModel> logger,
        ISettingsService settingsService,
        IColumnHelperService columnHelperService,
        IProfileService profileService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _columnHelperService = columnHelperService ?? throw new ArgumentNullException(nameof(columnHelperService));
        _profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));

        // Initialize properties
        _chartData = new ObservableCollection<ChartDataPoint>();
        // Until the first data message the chart is hidden, empty and scaled 0..100.
        _selectedDataPoint = null;
        _minY = 0.0;
        _maxY = 100.0;
        _isChartVisible = false;
        _hasNoData = true;
    }

    #region Commands

    /// <summary>
    /// Only logs; selection reaches this view model through the messenger handlers.
    /// </summary>
    [RelayCommand]
    public void DataPointSelected(object parameter)
    {
        // Data point selection handled by XAML event binding
        _logger.LogDebug("DataPointSelected command triggered");
    }

    [RelayCommand]
    public void ToggleColorMode()
    {
        // The change is persisted and broadcast by OnUseProfileColorsChanged.
        UseProfileColors = !UseProfileColors;
        _logger.LogInformation("Color mode toggled. UseProfileColors: {UseProfileColors}", UseProfileColors);
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Initializes the ViewModel by loading settings and registering message handlers.
    /// </summary>
    /// <param name="sender">Optional sender/parent object reference.</param>
    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);

        // Ensure initialization completes asynchronously
        await Task.Delay(1);

        _logger.LogInformation("Initializing ChartViewModel");

        // Load settings
        LoadSettings();

        // Titles are read once here and are not refreshed per job.
        XAxisTitle = _columnHelperService.GetChartXAxisTitle();
        YAxisTitle = _columnHelperService.GetChartYAxisTitle();

        // Register message handlers
        RegisterMessengers();

        _logger.LogInformation("ChartViewModel initialized successfully");
    }

    #endregion

    #region Messenger Handlers

    private void RegisterMessengers()
    {
        // Registering the same recipient twice for one message type throws, so these checks let
        // InitializeAsync run more than once.
        if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedMessage>(this))
            WeakReferenceMessenger.Default.Register<JobSelectedMessage>(this, async (r, m) => await JobSelectedHandler(m));
        if (!WeakReferenceMessenger.Default.IsRegistered<ChartDataChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<ChartDataChangedMessage>(this, (r, m) => ChartDataChangedHandler(m));
        if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementZdrSelectedMessage>(this))
            WeakReferenceMessenger.Default.Register<MeasurementZdrSelectedMessage>(this, (r, m) => MeasurementZdrSelectedHandler(m));
        if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementZdrSelectedByDataMessage>(this))
            WeakReferenceMessenger.Default.Register<MapMeasurementZdrSelectedByDataMessage>(this, (r, m) => MapMeasurementZdrSelectedHandler(m));
    }

    #endregion

    #region Settings

    private void LoadSettings()
    {
        // The backing fields start false. A stored true here fires OnUseProfileColorsChanged,
        // which writes the same value back and sends ChartColorModeChangedMessage during load. The
        // same holds for ShowRLPassLine, whose default is true.
        UseProfileColors = _settingsService.Get<bool>("Chart_UseProfileColors", false);
        ShowLegend = _settingsService.Get<bool>("Chart_ShowLegend", true);
        ShowRLPassLine = _settingsService.Get<bool>("Chart_ShowRLPassLine", true);

        _logger.LogDebug("Settings loaded. UseProfileColors: {UseProfileColors}, ShowLegend: {ShowLegend}, ShowRLPassLine: {ShowRLPassLine}",
            UseProfileColors, ShowLegend, ShowRLPassLine);
    }

    /// <summary>
    /// Updates the chart height based on the actual UI container size.
    /// </summary>
    /// <param name="height">The actual height of the chart container in pixels.</param>
    public void UpdateChartHeight(double height)
    {
        // Throttle updates to avoid excessive recalculation during resize
        if ((DateTime.Now - _lastHeightUpdate).TotalMilliseconds < 150)
            return;

        // Only update if height changed by more than 10px to avoid trivial adjustments
        if (Math.Abs(ChartHeight - height) < 10)
            return;

        // The timestamp is only set once both checks pass. The 150 ms window therefore counts from
        // the last accepted height, not the last call.
        _lastHeightUpdate = DateTime.Now;
        ChartHeight = height;

        _logger.LogDebug("Chart height updated: {Height}px", height);

        // Recalculate axis intervals when height changes
        if (ChartData?.Any() == true)
        {
            // Without data there is nothing to rescale; the new height is used on the next data
            // message.
            CalculateAxisIntervals();
        }
    }

    /// <summary>
    /// Updates the SelectedDataPoint property by finding the matching ChartDataPoint
    /// based on the measurement position.
    /// </summary>
    /// <param name="position">The measurement position to search for.</param>
    private void UpdateSelectedDataPoint(int position)
    {
        _logger.LogDebug("Updating selected data point. Position: {Position}", position);

        // Update IsSelected property on all chart data points
        var updatedData = new System.Collections.Generic.List<ChartDataPoint>();
        ChartDataPoint selectedDataPoint = null;

        // Points whose position matches are all flagged. If positions repeat, the last match
        // becomes SelectedDataPoint.
        foreach (var dataPoint in ChartData)
        {
            // Create new instance with updated IsSelected (records are immutable)
            var updatedPoint = dataPoint with { IsSelected = dataPoint.MeasurementPosition == position };
            updatedData.Add(updatedPoint);

            if (updatedPoint.IsSelected)
            {
                selectedDataPoint = updatedPoint;
            }
        }

        // Update the collection with new instances
        ChartData = new ObservableCollection<ChartDataPoint>(updatedData);

        // Update the selected data point properties
        SelectedDataPoint = selectedDataPoint;

        if (selectedDataPoint != null)
        {
            SelectedPositionLabel = selectedDataPoint.PositionLabel;
            SelectedRLValue = selectedDataPoint.RLValue;
            HasSelectedPoint = true;
            _logger.LogInformation("Selected data point updated. Position: {Position}, Label: {Label}, RLValue: {RLValue}",
                position, SelectedPositionLabel, SelectedRLValue);
        }
        else
        {
            SelectedPositionLabel = null;
            SelectedRLValue = null;
            HasSelectedPoint = false;
            _logger.LogDebug("No matching data point found. Position: {Position}", position);
        }
    }

    #endregion

    #region Message Handlers

    private async Task JobSelectedHandler(JobSelectedMessage message)
    {
        _logger.LogDebug("JobSelectedMessage received");

        // Show chart only for ZDR jobs
        IsChartVisible = message.Value?.DeviceType == "ZDR";

        // A missing job or any device type other than an exact, case-sensitive "ZDR" hides the
        // chart and drops its data. Visibility is not checked again when new chart data arrives.
        if (!IsChartVisible)
        {
            ChartData = new ObservableCollection<ChartDataPoint>();
            HasNoData = true;
            _logger.LogDebug("Chart hidden. DeviceType: {DeviceType}", message.Value?.DeviceType ?? "null");
        }
        else
        {
            _logger.LogInformation("Chart visible for ZDR job. JobId: {JobId}", message.Value?.JobId);
        }

        await Task.CompletedTask;
    }

    private void ChartDataChangedHandler(ChartDataChangedMessage message)
    {
        // message.Value is dereferenced, so the message must carry a collection, even if it is
        // empty.
        _logger.LogInformation("ChartDataChangedMessage received. DataPoints: {Count}, ResetZoom: {ResetZoom}",
            message.Value.Count, message.ResetZoom);

        // Create new collection to ensure the chart detects changes and reloads data
        var newChartData = new ObservableCollection<ChartDataPoint>();

        foreach (var dataPoint in message.Value)
        {
            newChartData.Add(dataPoint);
        }

        ChartData = newChartData;
        // The pass value is kept out of the Y range, so a pass line outside the readings can fall
        // beyond MinY..MaxY.
        RLPassValue = message.RLPassValue; // Store RLPass value directly from message
        // Points without an RLValue still count as data here, though they are skipped for axis
        // scaling.
        HasNoData = !ChartData.Any();
        _logger.LogDebug("ChartData updated. Count={Count}, HasNoData={HasNoData}", ChartData.Count, HasNoData);

        // Calculate Y-Axis range based on actual RLValues with 10% padding (but don't include RLPass in calculation)
        var rlValues = ChartData.Where(d => d.RLValue.HasValue).Select(d => d.RLValue.Value).ToList();
        if (rlValues.Any())
        {
            var minValue = rlValues.Min();
            var maxValue = rlValues.Max();
            var range = maxValue - minValue;
            // Padding is at least 5 units, so equal readings still get a visible band. For
            // readings 10 to 30 the range is 20 and padding is max(5, 2) = 5, giving MinY 5 and
            // MaxY 35.
            var padding = Math.Max(5.0, range * 0.1); // 10% padding with minimum 5 units
            MinY = Math.Floor(minValue - padding);
            MaxY = Math.Ceiling(maxValue + padding);
            _logger.LogDebug("Y-Axis scaled. MinValue: {Min:F2}, MaxValue: {Max:F2}, Range: {Range:F2}, MinY: {MinY}, MaxY: {MaxY}",
                minValue, maxValue, range, MinY, MaxY);
        }
        else
        {
            // These match the constructor's starting range.
            MinY = 0;
            MaxY = 100;
            _logger.LogWarning("No valid RLValues found. Using default Y-Axis range 0-100");
        }

        // Calculate optimal axis intervals based on chart height and data count
        CalculateAxisIntervals();
    }

    private void MeasurementZdrSelectedHandler(MeasurementZdrSelectedMessage message)
    {
        // A null message value or a null position both clear the selection.
        if (message.Value?.Position.HasValue == true)
        {
            // The position is cast to int before it is compared with MeasurementPosition.
            UpdateSelectedDataPoint((int)message.Value.Position.Value);
        }
        else
        {
            // Clear selection when message is null
            var updatedData = ChartData.Select(p => p with { IsSelected = false }).ToList();
            ChartData = new ObservableCollection<ChartDataPoint>(updatedData);
            SelectedDataPoint = null;
            SelectedPositionLabel = null;
            SelectedRLValue = null;
            HasSelectedPoint = false;
        }
    }

    private void MapMeasurementZdrSelectedHandler(MapMeasurementZdrSelectedByDataMessage message)
    {
        if (message.Value.HasValue)
        {
            // Convert message.Value to Integer and call UpdateSelectedDataPoint
            UpdateSelectedDataPoint(message.Value.Value);
        }
        else
        {
            // Clear selection when message is null
            var updatedData = ChartData.Select(p => p with { IsSelected = false }).ToList();
            ChartData = new ObservableCollection<ChartDataPoint>(updatedData);
            SelectedDataPoint = null;
            SelectedPositionLabel = null;
            SelectedRLValue = null;
            HasSelectedPoint = false;
        }
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Calculates optimal X and Y axis intervals based on chart height and data count.
    /// Uses dynamic mathematical approach to balance readability with screen space.
    /// </summary>
    private void CalculateAxisIntervals()
    {
        // For example, 45 points label every 5th position, and 600 points give 600 / 15 = 40.
        var dataCount = ChartData?.Count ?? 0;

        // === X-AXIS INTERVAL (POSITION LABELS) ===
        // Calculate based on total measurement count (not visible points)
        XAxisLabelInterval = dataCount switch
        {
            0 => 1,              // No data
            <= 10 => 1,          // All positions
            <= 30 => 2,          // Every other position
            <= 60 => 5,          // Every fifth position
            <= 120 => 10,        // Every 10th position
            <= 300 => 20,        // Every 20th position
            _ => Math.Max(1, dataCount / 15)  // ~15 labels for large datasets
        };

        // === Y-AXIS INTERVAL (RL VALUE MAJOR GRID LINES) ===
        // Calculate based on actual data range and chart height
        var rlValues = ChartData?.Where(d => d.RLValue.HasValue).Select(d => d.RLValue.Value).ToList();

        if (rlValues != null && rlValues.Any())
        {
            var max = rlValues.Max();
            var min = rlValues.Min();
            // The step uses the unpadded data range, not MinY/MaxY. Labels come from height at
            // 50px each, clamped to 3..8. At 400px that gives 8 labels, so a range of 20 has a raw
            // step of 20/7 ≈ 2.86, which rounds to 2. At 100px it clamps to 3 labels, a raw step
            // of 10, and a step of 10.
            var range = max - min;

            // Calculate label count based on chart height
            // Approx 50px per label for readability (min 3, max 8 labels)
            var maxYLabels = Math.Max(3, Math.Min(8, (int)(ChartHeight / 50.0)));

            // Calculate optimal step size by dividing range by available labels
            var rawStep = range / (maxYLabels - 1);

            // Round to nice increments (1, 2, 5, 10, 20, 50, 100, etc.)
            YAxisMajorStep = (int)Math.Ceiling(RoundToNiceNumber(rawStep));

            // Ensure minimum step size of 1
            if (YAxisMajorStep < 1)
                YAxisMajorStep = 1;

            // Log calculated values for debugging
            var calculatedLabels = (int)Math.Ceiling(range / YAxisMajorStep) + 1;
            _logger.LogInformation("Chart axis intervals calculated: ChartHeight={Height}px, MaxYLabels={MaxY}, DataCount={Count}, Range={Range:F2}, X-Interval={X}, Y-Step={Y} (~{Labels} labels)",
                ChartHeight, maxYLabels, dataCount, range, XAxisLabelInterval, YAxisMajorStep, calculatedLabels);
        }
        else
        {
            // Fallback if no valid RLValues exist
            XAxisLabelInterval = 10;
            // This overrides the interval the switch above just chose.
            YAxisMajorStep = 10;
            _logger.LogWarning("No valid RLValues found. Using fallback intervals: X={X}, Y={Y}", XAxisLabelInterval, YAxisMajorStep);
        }
    }

    /// <summary>
    /// Rounds a number to a "nice" value for axis intervals.
    /// Examples: 2.3 → 2, 7.8 → 10, 23 → 20
    /// </summary>
    private double RoundToNiceNumber(double value)
    {
        // A zero range, from all readings equal or a single reading, ends here with a step of 1.
        if (value <= 0) return 1;

        // The value is split into a power of ten and a fraction in [1, 10). For 7.8 the fraction
        // is 7.8 and gives 10. For 0.3 the exponent is -1 and the fraction is 3, giving 0.5, which
        // the caller's Ceiling turns into 1.
        var exponent = Math.Floor(Math.Log10(value));
        var fraction = value / Math.Pow(10, exponent);

        double niceFraction;
        if (fraction < 1.5)
            niceFraction = 1;
        else if (fraction < 3)
            niceFraction = 2;
        else if (fraction < 7)
            niceFraction = 5;
        else
            niceFraction = 10;

        return niceFraction * Math.Pow(10, exponent);
    }

    #endregion

    #region Property Change Handlers

    partial void OnUseProfileColorsChanged(bool value)
    {
        // This runs only when the value actually changes; assigning the same value saves nothing
        // and sends no message.
        _settingsService.SetAndSave("Chart_UseProfileColors", value);
        _logger.LogInformation("Chart color mode changed. UseProfileColors: {UseProfileColors}", value);

        // Send message to notify chart that color mode changed
        WeakReferenceMessenger.Default.Send(new ChartColorModeChangedMessage(value));
    }

    partial void OnShowRLPassLineChanged(bool value)
    {
        _settingsService.SetAndSave("Chart_ShowRLPassLine", value);
        _logger.LogDebug("Chart RLPass line visibility changed. Show: {Show}", value);
    }

    #endregion
}
