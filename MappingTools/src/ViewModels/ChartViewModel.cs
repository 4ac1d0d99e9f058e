/*
 * Drives a chart of RL values against measurement position and keeps it in step with other views
 * through the default WeakReferenceMessenger. InitializeAsync loads the chart flags from the
 * settings service, sets the axis titles and registers four message handlers. Job messages show or
 * hide the chart. Data messages replace ChartData and recompute the Y range and axis label
 * spacing. Selection messages from the table or the map rebuild ChartData with updated IsSelected
 * flags and fill the selected-point display properties. Flag changes are saved back to settings,
 * and a colour-mode change is also sent out as a message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;

namespace MappingTools.ViewModels
{
    /// <summary>
    /// ViewModel for the ZDR Rohrleitung Chart (RLPass values over measurement counter)
    /// </summary>
    public partial class ChartViewModel : BaseViewModel
    {
        private readonly ILogger<ChartViewModel> _logger;
        /// <summary>
        /// Stores the three "Chart_" flags that LoadSettings reads and the change callbacks write
        /// back.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Supplies the axis titles. The X title is read again on every data change, the Y title
        /// only at initialization.
        /// </summary>
        private readonly IColumnHelperService _columnHelperService;
        private readonly IProfileService _profileService;

        #region Observable Properties

        /// <summary>
        /// Handlers always assign a new collection rather than editing this one, so bindings see a
        /// property change even when only selection flags differ.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ChartDataPoint> _chartData;

        [ObservableProperty]
        private ChartDataPoint _selectedDataPoint;

        [ObservableProperty]
        private string _xAxisTitle;

        [ObservableProperty]
        private string _yAxisTitle;

        /// <summary>
        /// MinY and MaxY stay at 0 and 100 until a data message with at least one RL value arrives.
        /// </summary>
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

        // Dynamic axis intervals
        [ObservableProperty]
        private int _xAxisLabelInterval = 10;

        /// <summary>
        /// Replaced by CalculateAxisIntervals; 5 applies only until the first calculation.
        /// </summary>
        [ObservableProperty]
        private int _yAxisMajorStep = 5;

        /// <summary>
        /// Feeds the Y label budget in CalculateAxisIntervals, which is ChartHeight / 50 clamped to
        /// 3..8.
        /// </summary>
        [ObservableProperty]
        private double _chartHeight = 400; // Default height

        /// <summary>
        /// Starts at MinValue so the first height report is never throttled.
        /// </summary>
        private DateTime _lastHeightUpdate = DateTime.MinValue;

        /// <summary>
        /// Takes the rendered height from the view. It is accepted only if at least 150 ms have
        /// passed since the last accepted update and the height differs by 10 px or more.
        /// </summary>
        public void UpdateChartHeight(double height)
        {
            // Throttle updates to avoid excessive logging during resize
            if ((DateTime.Now - _lastHeightUpdate).TotalMilliseconds < 150)
            {
                // The timestamp moves only on accepted updates, so a burst of rejected reports
                // does not extend the window. A dropped value is not replayed later.
                return;
            }

            if (Math.Abs(ChartHeight - height) < 10)
            {
                // For example, moving from 400 to 405 is ignored, while 400 to 412 is applied.
                return;
            }
                
            _lastHeightUpdate = DateTime.Now;
            ChartHeight = height;
            _logger.LogDebug("Chart height updated: {Height}px", height);

            // Recalculate intervals with new height
            if (ChartData?.Any() == true)
            {
                // With no data, the recalculation would only hit the fallback intervals, so it is
                // skipped.
                CalculateAxisIntervals();
            }
        }

        // Selected point display properties
        [ObservableProperty]
        private string _selectedPositionLabel;

        [ObservableProperty]
        private double? _selectedRLValue;

        [ObservableProperty]
        private bool _hasSelectedPoint;

        #endregion
        #region Commands

        /// <summary>
        /// The body only logs. Selection actually reaches this class through the messenger
        /// handlers.
        /// </summary>
        [RelayCommand]
        public void DataPointSelected(object parameter)
        {
            _logger.LogDebug("DataPointSelected command triggered");
        }

        [RelayCommand]
        public void ToggleColorMode()
        {
            // The property change runs OnUseProfileColorsChanged, which saves the flag and sends
            // ChartColorModeChangedMessage.
            UseProfileColors = !UseProfileColors;
            _logger.LogInformation("Color mode toggled. UseProfileColors: {UseProfileColors}", UseProfileColors);
        }

        #endregion
        #region Constructor

        public ChartViewModel(
            ILogger<ChartViewModel> logger,
            ISettingsService settingsService,
            IColumnHelperService columnHelperService,
            IProfileService profileService)
        {
            // All four dependencies are required; a null argument throws before any field is set.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _columnHelperService = columnHelperService ?? throw new ArgumentNullException(nameof(columnHelperService));
            _profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
            
            // Initialize default values
            _chartData = new ObservableCollection<ChartDataPoint>();
            // Backing fields are assigned directly, so no property-change notifications or change
            // callbacks run during construction.
            _selectedDataPoint = null;
            _minY = 0;
            _maxY = 100;
            _isChartVisible = false;
            _hasNoData = true;
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Handlers are registered last, so no message is processed before settings and axis titles
        /// are in place.
        /// </summary>
        public override async Task InitializeAsync(object sender)
        {
            await base.InitializeAsync(sender);
            await Task.Delay(1); // Ensure async context

            _logger.LogInformation("Initializing ChartViewModel");

            // Load settings
            LoadSettings();

            // Set axis titles from ColumnHelperService
            XAxisTitle = _columnHelperService.GetChartXAxisTitle();
            YAxisTitle = _columnHelperService.GetChartYAxisTitle();

            // Register messenger handlers
            RegisterMessengers();

            _logger.LogInformation("ChartViewModel initialized successfully");
        }

        /// <summary>
        /// WeakReferenceMessenger throws when the same recipient registers twice for one message
        /// type. The IsRegistered checks let InitializeAsync run more than once.
        /// </summary>
        private void RegisterMessengers()
        {
            // JobSelectedMessage - Show/Hide chart
            if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<JobSelectedMessage>(this, async (r, m) =>
                {
                    await JobSelectedHandler(m);
                });
            }

            // ChartDataChangedMessage - Update chart data
            if (!WeakReferenceMessenger.Default.IsRegistered<ChartDataChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ChartDataChangedMessage>(this, (r, m) =>
                {
                    ChartDataChangedHandler(m);
                });
            }

            // MeasurementZdrSelectedMessage - Highlight selected point (from DataView)
            if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementZdrSelectedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MeasurementZdrSelectedMessage>(this, (r, m) =>
                {
                    MeasurementZdrSelectedHandler(m);
                });
            }

            // MapMeasurementZdrSelectedByDataMessage - Highlight selected point (from MapView marker)
            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementZdrSelectedByDataMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementZdrSelectedByDataMessage>(this, (r, m) =>
                {
                    MapMeasurementZdrSelectedHandler(m);
                });
            }
        }

        private void LoadSettings()
        {
            // Defaults are profile colours off, legend on and RLPass line on. If the stored colour
            // flag is true, setting it here fires OnUseProfileColorsChanged, which saves it again
            // and sends the colour-mode message.
            UseProfileColors = _settingsService.Get<bool>("Chart_UseProfileColors", false);
            ShowLegend = _settingsService.Get<bool>("Chart_ShowLegend", true);
            ShowRLPassLine = _settingsService.Get<bool>("Chart_ShowRLPassLine", true);

            _logger.LogDebug(
                "Settings loaded. UseProfileColors: {UseProfileColors}, ShowLegend: {ShowLegend}, ShowRLPassLine: {ShowRLPassLine}",
                UseProfileColors, ShowLegend, ShowRLPassLine);
        }

        #endregion

        #region Message Handlers

        /// <summary>
        /// Rebuilds the chart so that only points whose MeasurementPosition equals position are
        /// flagged. If several match, all are flagged but the last one becomes SelectedDataPoint.
        /// Position 12 with no point at 12 clears the selection properties.
        /// </summary>
        private void UpdateSelectedDataPoint(int position)
        {
            _logger.LogDebug("Updating selected data point. Position: {Position}", position);

            var newDataCollection = new List<ChartDataPoint>();
            ChartDataPoint selectedPoint = null;

            foreach (var point in ChartData)
            {
                // The with expression makes a changed copy, so point objects are never mutated.
                // Other holders of old points keep their old flags.
                var updatedPoint = point with { IsSelected = point.MeasurementPosition == position };
                newDataCollection.Add(updatedPoint);

                if (updatedPoint.IsSelected)
                {
                    selectedPoint = updatedPoint;
                }
            }

            // Assigning a new collection raises the ChartData change the view needs to redraw
            // highlights.
            ChartData = new ObservableCollection<ChartDataPoint>(newDataCollection);
            SelectedDataPoint = selectedPoint;

            if (selectedPoint != null)
            {
                SelectedPositionLabel = selectedPoint.PositionLabel;
                SelectedRLValue = selectedPoint.RLValue;
                HasSelectedPoint = true;
                _logger.LogInformation(
                    "Selected data point updated. Position: {Position}, Label: {Label}, RLValue: {RLValue}",
                    position, SelectedPositionLabel, SelectedRLValue);
            }
            else
            {
                // With no match every point has IsSelected false, so this matches the cleared
                // state the selection handlers produce.
                SelectedPositionLabel = null;
                SelectedRLValue = null;
                HasSelectedPoint = false;
                _logger.LogDebug("No matching data point found. Position: {Position}", position);
            }
        }
        private async Task JobSelectedHandler(JobSelectedMessage message)
        {
            _logger.LogDebug("JobSelectedMessage received");
            // Only the device type "ZDR" shows the chart; a null job value hides it.
            IsChartVisible = message.Value?.DeviceType == "ZDR";
            
            if (!IsChartVisible)
            {
                // Hiding clears the points but leaves RLPassValue, the Y range, the intervals and
                // the selected-point properties as they were.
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
            // message.Value must be non-null, since Count is read immediately. ResetZoom is only
            // logged here.
            _logger.LogInformation(
                "ChartDataChangedMessage received. DataPoints: {Count}, ResetZoom: {ResetZoom}",
                message.Value.Count, message.ResetZoom);

            var dataPoints = new ObservableCollection<ChartDataPoint>();
            foreach (var point in message.Value)
            {
                dataPoints.Add(point);
            }

            ChartData = dataPoints;
            // Taken from the message on every update, so a null value clears any earlier pass
            // value.
            RLPassValue = message.RLPassValue;
            XAxisTitle = _columnHelperService.GetChartXAxisTitle();
            // This is true for an empty list; the Y range then falls back to 0–100 below.
            HasNoData = !ChartData.Any();

            _logger.LogDebug("ChartData updated. Count={Count}, HasNoData={HasNoData}", 
                ChartData.Count, HasNoData);

            // Calculate Y-Axis range based on RLValue data
            var rlValues = ChartData
                .Where(d => d.RLValue.HasValue)
                .Select(d => d.RLValue.Value)
                .ToList();

            if (rlValues.Any())
            {
                var minValue = rlValues.Min();
                var maxValue = rlValues.Max();
                var range = maxValue - minValue;
                
                // Add 10% padding
                var padding = Math.Max(5, range * 0.1);
                
                // Padding is at least 5. Values 12 to 48 give range 36 and padding 5, so MinY is 7
                // and MaxY is 53. Values 0 to 200 give padding 20, so the range is -20 to 220.
                MinY = Math.Floor(minValue - padding);
                MaxY = Math.Ceiling(maxValue + padding);

                _logger.LogDebug(
                    "Y-Axis scaled. MinValue: {Min:F2}, MaxValue: {Max:F2}, Range: {Range:F2}, MinY: {MinY}, MaxY: {MaxY}",
                    minValue, maxValue, range, MinY, MaxY);
            }
            else
            {
                MinY = 0;
                MaxY = 100;
                _logger.LogWarning("No valid RLValues found. Using default Y-Axis range 0-100");
            }

            // Calculate dynamic axis intervals based on data count
            CalculateAxisIntervals();
        }
        private void MeasurementZdrSelectedHandler(MeasurementZdrSelectedMessage message)
        {
            // The position must be present and typed double. The cast then truncates toward zero,
            // so 12.7 selects position 12.
            if (message.Value?.Position is double position)
            {
                UpdateSelectedDataPoint((int)message.Value.Position);
            }
            else
            {
                // A missing position clears every highlight and all selected-point display values.
                var newDataCollection = ChartData.Select(p => p with { IsSelected = false }).ToList();
                ChartData = new ObservableCollection<ChartDataPoint>(newDataCollection);
                SelectedDataPoint = null;
                SelectedPositionLabel = null;
                SelectedRLValue = null;
                HasSelectedPoint = false;
            }
        }

        private void MapMeasurementZdrSelectedHandler(MapMeasurementZdrSelectedByDataMessage message)
        {
            // A null value from the map clears the selection the same way the table handler does.
            if (message.Value.HasValue)
            {
                // The sender has already truncated the position to a whole number, as the table
                // selection path does.
                UpdateSelectedDataPoint(message.Value.Value);
            }
            else
            {
                var newDataCollection = ChartData.Select(p => p with { IsSelected = false }).ToList();
                ChartData = new ObservableCollection<ChartDataPoint>(newDataCollection);
                SelectedDataPoint = null;
                SelectedPositionLabel = null;
                SelectedRLValue = null;
                HasSelectedPoint = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// X spacing depends only on the point count. 45 points give 5, 250 give 20, and 600 give
        /// 600/15 = 40. Y spacing uses the raw RL range, not the padded MinY–MaxY.
        /// </summary>
        private void CalculateAxisIntervals()
        {
            int dataCount = ChartData?.Count ?? 0;

            // X-Axis interval calculation based on data point count
            int xInterval = dataCount switch
            {
                <= 10 => 1,      // All labels for small datasets
                <= 30 => 2,      // Every 2nd label
                <= 60 => 5,      // Every 5th label
                <= 120 => 10,    // Every 10th label
                <= 300 => 20,    // Every 20th label
                _ => Math.Max(1, dataCount / 15) // Calculate for very large datasets
            };

            XAxisLabelInterval = xInterval;

            // Y-Axis interval calculation based on value range and chart height
            // First, need to get the actual values to calculate min/max
            var rlValues = ChartData
                ?.Where(d => d.RLValue.HasValue)
                .Select(d => d.RLValue.Value)
                .ToList();

            // The fallback also overwrites the X interval computed above with 10.
            if (rlValues != null && rlValues.Any())
            {
                double maxValue = rlValues.Max();
                double minValue = rlValues.Min();
                double valueRange = maxValue - minValue;

                // Calculate optimal interval to achieve target number of labels
                // Using ChartHeight for dynamic label calculation
                int maxYLabels = Math.Max(3, Math.Min(8, (int)(ChartHeight / 50)));
                
                // At height 400 there are 8 labels. A range of 36 gives 36/7 ≈ 5.14, rounded to
                // step 5. At height 120, 120/50 gives 2, raised to 3, so the raw interval is 18
                // and the step is 20.
                double rawInterval = valueRange / (maxYLabels - 1);

                // Round to nice number
                YAxisMajorStep = (int)Math.Ceiling(RoundToNiceNumber(rawInterval));

                // Ensure minimum interval
                if (YAxisMajorStep < 1) YAxisMajorStep = 1;

                // Used only for the log message. Range 36 with step 5 gives ceil(7.2)+1 = 9.
                int expectedLabels = (int)Math.Ceiling(valueRange / YAxisMajorStep) + 1;

                _logger.LogInformation(
                    "Chart axis intervals calculated: ChartHeight={Height}px, MaxYLabels={MaxY}, DataCount={Count}, Range={Range:F2}, X-Interval={X}, Y-Step={Y} (~{Labels} labels)",
                    ChartHeight, maxYLabels, dataCount, valueRange, XAxisLabelInterval, YAxisMajorStep, expectedLabels);
            }
            else
            {
                // Fallback to default values
                XAxisLabelInterval = 10;
                YAxisMajorStep = 10;
                _logger.LogWarning("No valid RLValues found. Using fallback intervals: X={X}, Y={Y}", XAxisLabelInterval, YAxisMajorStep);
            }
        }

        /// <summary>
        /// Rounds a value to a nice number (e.g., 1, 2, 5, 10, 20, 50, 100, etc.)
        /// </summary>
        private double RoundToNiceNumber(double value)
        {
            // A zero range, for example a single RL value, reaches here as 0 and yields a step of
            // 1.
            if (value <= 0)
                return 1;

            // The value is split into a power of ten and a fraction in 1..10. For 5.14 the
            // exponent is 0 and the fraction 5.14 maps to 5. For 0.3 the exponent is -1 and the
            // fraction 3 maps to 5, giving 0.5, which the caller's Ceiling raises to 1.
            double exponent = Math.Floor(Math.Log10(value));
            double fraction = value / Math.Pow(10, exponent);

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
        #region OnChanged Methods

        /// <summary>
        /// This runs only when the value actually changes. The new flag is saved and sent to
        /// messenger recipients.
        /// </summary>
        partial void OnUseProfileColorsChanged(bool value)
        {
            _settingsService.SetAndSave("Chart_UseProfileColors", value);
            _logger.LogInformation("Chart color mode changed. UseProfileColors: {UseProfileColors}", value);

            WeakReferenceMessenger.Default.Send(new ChartColorModeChangedMessage(value));
        }

        /// <summary>
        /// Only saves the flag. ShowLegend has no matching callback, so legend changes made after
        /// loading are not saved here.
        /// </summary>
        partial void OnShowRLPassLineChanged(bool value)
        {
            _settingsService.SetAndSave("Chart_ShowRLPassLine", value);
            _logger.LogDebug("Chart RLPass line visibility changed. Show: {Show}", value);
        }

        #endregion
    }
}
