/*
 * Holds two alternative sets of map measurements, plain and Zdr, together with map display
 * settings, and keeps them in step with the rest of the application through the default
 * weak-reference messenger. InitializeAsync loads stored settings and then registers the message
 * handlers. Incoming measurement lists replace one collection and empty the other, then announce
 * MapMeasurementsLoadedMessage. Selection requests from the data side reset the selection, move
 * the chosen item to the end by ZIndex and send a move-to message, while selection changes on the
 * map flow back out through the two selection commands. Opacity, zoom bar and minimap changes are
 * saved at once through the generated change hooks.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Telerik.Windows.Controls.Map;

namespace MappingTools.ViewModels
{
    public partial class MapViewModel : BaseViewModel
    {
        private readonly IDatabaseProvider _databaseProvider;
        private readonly ILogger<MapViewModel> _logger;
        private readonly IMeasurementService _measurementService;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Only one of the two collections holds items after a change message, because each change
        /// handler empties the other one.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MapMeasurement> _measurements;
        [ObservableProperty]
        private ObservableCollection<MapMeasurementZdr> _measurementsZdr;
        /// <summary>
        /// Saved by OnOpenStreetMapOpacityChanged, including when InitializeAsync loads it and when
        /// SetPreset applies a preset.
        /// </summary>
        [ObservableProperty]
        private double _openStreetMapOpacity;
        /// <summary>
        /// The three presets are read from settings in InitializeAsync and reread on
        /// SettingsChangedMessage; this class never saves them.
        /// </summary>
        [ObservableProperty]
        private double _mapOpacityPreset1;
        [ObservableProperty]
        private double _mapOpacityPreset2;
        [ObservableProperty]
        private double _mapOpacityPreset3;
        [ObservableProperty]
        private Location _mapCenter;
        /// <summary>
        /// Starts from the MapDefaultZoom setting and follows DefaultZoomLevelChangedMessage; this
        /// class has no change hook for it, so zooming the map does not change the stored default.
        /// </summary>
        [ObservableProperty]
        private double _mapZoomLevel;
        [ObservableProperty]
        private bool _mapShowZoomBar;
        [ObservableProperty]
        private bool _mapShowMinimap;

        public MapViewModel(IDatabaseProvider databaseProvider, ILogger<MapViewModel> logger, IMeasurementService measurementService, ISettingsService settingsService)
        {
            _databaseProvider = databaseProvider;
            _logger = logger;
            _measurementService = measurementService;
            _settingsService = settingsService;

            // Both start empty so bindings and the selection handlers have non-null collections
            // before any change message arrives.
            Measurements = new ObservableCollection<MapMeasurement>();
            MeasurementsZdr = new ObservableCollection<MapMeasurementZdr>();
        }

        /// <summary>
        /// The generated setter calls these hooks only when the new value differs from the old one,
        /// so assigning an unchanged value causes no save.
        /// </summary>
        partial void OnOpenStreetMapOpacityChanged(double value)
        {
            _settingsService.SetAndSave("OpenStreetMapOpacity", value);
        }

        partial void OnMapShowZoomBarChanged(bool value)
        {
            _settingsService.SetAndSave("MapShowZoomBar", value);
        }

        partial void OnMapShowMinimapChanged(bool value)
        {
            _settingsService.SetAndSave("MapShowMinimap", value);
        }


        /// <summary>
        /// Any argument other than "1" or "2", including null or "x", selects preset 3; because the
        /// assignment goes through the property, the chosen preset is also saved as the current
        /// opacity.
        /// </summary>
        [RelayCommand]
        public void SetPreset(string value)
        {
            if (value == "1")
            {
                OpenStreetMapOpacity = MapOpacityPreset1;
            }
            else if (value == "2")
            {
                OpenStreetMapOpacity = MapOpacityPreset2;
            }
            else
            {
                OpenStreetMapOpacity = MapOpacityPreset3;
            }
        }

        [RelayCommand]
        public void MeasurementSelected(SelectionChangedEventArgs args)
        {
            // When both removed and added items are present, the newly added item is reported, not
            // the removed one; only the first item of either list is used.
            if (args.AddedItems != null && args.AddedItems.Count > 0)
            {
                // The selected items must be MapMeasurement instances; Cast throws
                // InvalidCastException on the first item that is not.
                var addedItem = (args.AddedItems.Cast<MapMeasurement>()).First();
                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByMapMessage(addedItem.MeasurementID));
            }
            else if (args.RemovedItems != null && args.RemovedItems.Count > 0)
            {
                // When an item is only deselected, its ID is still sent, in the same message type
                // used for a selection.
                var removedItem = (args.RemovedItems.Cast<MapMeasurement>()).First();
                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByMapMessage(removedItem.MeasurementID));
            }
        }

        [RelayCommand]
        public void MeasurementZdrSelected(SelectionChangedEventArgs args)
        {
            // Same rule as for plain measurements: an added item takes precedence over a removed
            // one, and only the first is sent.
            if (args.AddedItems != null && args.AddedItems.Count > 0)
            {
                var addedItem = (args.AddedItems.Cast<MapMeasurementZdr>()).First();
                // Zdr items are identified by Position, which is also what the data-side handler
                // below matches on.
                WeakReferenceMessenger.Default.Send(new MapMeasurementZdrSelectedByMapMessage(addedItem.Position));
            }
            else if (args.RemovedItems != null && args.RemovedItems.Count > 0)
            {
                var removedItem = (args.RemovedItems.Cast<MapMeasurementZdr>()).First();
                WeakReferenceMessenger.Default.Send(new MapMeasurementZdrSelectedByMapMessage(removedItem.Position));
            }
        }

        public override async Task InitializeAsync(object sender)
        {
            await base.InitializeAsync(sender);

            // The delay completes asynchronously, so the caller gets control back before the
            // settings below are applied.
            await Task.Delay(1);

            // These assignments run the change hooks, so a value that differs from the current one
            // is written straight back; for example, with nothing stored, 0.75 is saved as the
            // opacity.
            OpenStreetMapOpacity = _settingsService.Get("OpenStreetMapOpacity", 0.75);
            MapShowZoomBar = _settingsService.Get("MapShowZoomBar", true);
            MapShowMinimap = _settingsService.Get("MapShowMinimap", true);
            // The center is fixed here and is not read from or saved to settings.
            MapCenter = new Location(48.144098, 11.568571);
            MapZoomLevel = _settingsService.Get("MapDefaultZoom", 4d);

            MapOpacityPreset1 = _settingsService.Get("OpenStreetMapOpacity1", 1.0);
            MapOpacityPreset2 = _settingsService.Get("OpenStreetMapOpacity2", 0.5);
            MapOpacityPreset3 = _settingsService.Get("OpenStreetMapOpacity3", 0.0);

            // A second Register for the same recipient and message type throws, so these checks
            // let InitializeAsync run more than once.
            if (!WeakReferenceMessenger.Default.IsRegistered<DefaultZoomLevelChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<DefaultZoomLevelChangedMessage>(this, (_, message) =>
                {
                    MapZoomLevel = message.Value;
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapShowZoombarChangedMessage>(this))
            {
                // Setting the property runs its change hook, so a value received here is also
                // saved.
                WeakReferenceMessenger.Default.Register<MapShowZoombarChangedMessage>(this, (_, message) =>
                {
                    MapShowZoomBar = message.Value;
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapShowMinimapChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapShowMinimapChangedMessage>(this, (_, message) =>
                {
                    MapShowMinimap = message.Value;
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<SettingsChangedMessage>(this))
            {
                // Only the presets are reread; the current opacity keeps its value until a preset
                // is applied again.
                WeakReferenceMessenger.Default.Register<SettingsChangedMessage>(this, (_, message) =>
                {
                    MapOpacityPreset1 = _settingsService.Get("OpenStreetMapOpacity1", 1.0);
                    MapOpacityPreset2 = _settingsService.Get("OpenStreetMapOpacity2", 0.5);
                    MapOpacityPreset3 = _settingsService.Get("OpenStreetMapOpacity3", 0.0);
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementsChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementsChangedMessage>(this, (_, message) =>
                {
                    // The Zdr set is cleared first so only one kind of measurement is shown; new
                    // collection instances replace the bound ones rather than being edited in
                    // place.
                    MeasurementsZdr = [];
                    Measurements = new ObservableCollection<MapMeasurement>(message.Value);
                    // Sent after the collections are replaced, so listeners see the new data;
                    // ZoomToRect is passed through unchanged.
                    WeakReferenceMessenger.Default.Send(new MapMeasurementsLoadedMessage(message.ZoomToRect));
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementsZdrChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementsZdrChangedMessage>(this, (_, message) =>
                {
                    Measurements = [];
                    MeasurementsZdr = new ObservableCollection<MapMeasurementZdr>(message.Value);

                    foreach (var measurementZdr in MeasurementsZdr)
                    {
                        // All four start and end coordinates must have values, since .Value throws
                        // on a null one; for example, start (48.0, 11.0) and end (48.2, 11.4)
                        // store 48.1 and 11.2 in InfoLat and InfoLng.
                        var midpoint = GetMidpoint(new Location(measurementZdr.StartLat.Value, measurementZdr.StartLong.Value), new Location(measurementZdr.EndLat.Value, measurementZdr.EndLong.Value));
                        measurementZdr.InfoLat = midpoint.Latitude;
                        measurementZdr.InfoLng = midpoint.Longitude;
                    }

                    WeakReferenceMessenger.Default.Send(new MapMeasurementsLoadedMessage(message.ZoomToRect));
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementSelectedByDataMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementSelectedByDataMessage>(this, (_, message) =>
                {
                    // Every item is reset to unselected with ZIndex equal to its Order, so a
                    // ZIndex raised by an earlier selection does not carry over.
                    foreach (MapMeasurement measurement in Measurements.OrderBy(d => d.Order))
                    {
                        measurement.IsSelected = false;
                        measurement.ZIndex = measurement.Order;
                    }

                    var measurementsByZIndex = Measurements.OrderBy(p => p.ZIndex).ToList();
                    MapMeasurement? selectedItem = null;

                    if (message.Value != null)
                    {
                        // A null or unknown ID leaves every item unselected, and a null item is
                        // sent in the move-to message.
                        var measurement = measurementsByZIndex.FirstOrDefault(x => x.MeasurementID == message.Value.Value);
                        if (measurement != null)
                        {
                            measurement.IsSelected = true;
                            // As long as Order values stay below 1000000, the selected item sorts
                            // last; for example, Orders 0, 1, 2 with item 0 selected give the
                            // order 1, 2, 0.
                            measurement.ZIndex = 1000000;
                            selectedItem = measurement;
                        }
                    }

                    // The collection is rebuilt in ZIndex order and replaces the bound instance
                    // before the move-to message is sent.
                    Measurements = new ObservableCollection<MapMeasurement>(measurementsByZIndex.OrderBy(y => y.ZIndex));
                    WeakReferenceMessenger.Default.Send(new MapMeasurementsMoveToMessage(selectedItem));
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementZdrSelectedByDataMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementZdrSelectedByDataMessage>(this, (_, message) =>
                {
                    // Zdr items take their ZIndex from their current place in the collection
                    // rather than from an Order value, so an item moved to the end by an earlier
                    // selection keeps that place.
                    var counter = 0;
                    foreach (MapMeasurementZdr measurementZdr in MeasurementsZdr)
                    {
                        measurementZdr.IsSelected = false;
                        measurementZdr.ZIndex = counter;
                        counter++;
                    }

                    var measurementsByZIndex = MeasurementsZdr.OrderBy(d => d.ZIndex).ToList();
                    MapMeasurementZdr? selectedItem = null;

                    if (message.Value != null)
                    {
                        // Items are matched on Position, the same key the map-side command sends.
                        var measurementZdr = measurementsByZIndex.FirstOrDefault(x => x.Position == message.Value.Value);
                        if (measurementZdr != null)
                        {
                            measurementZdr.IsSelected = true;
                            measurementZdr.ZIndex = 1000000;
                            selectedItem = measurementZdr;
                        }
                    }

                    MeasurementsZdr = new ObservableCollection<MapMeasurementZdr>(measurementsByZIndex.OrderBy(y => y.ZIndex));
                    WeakReferenceMessenger.Default.Send(new MapMeasurementsZdrMoveToMessage(selectedItem));
                });
            }
        }

        /// <summary>
        /// Takes the arithmetic mean of the latitudes and of the longitudes, so (48.0, 11.0) and
        /// (48.2, 11.4) give (48.1, 11.2).
        /// </summary>
        private static Location GetMidpoint(Location point1, Location point2)
        {
            var midLat = (point1.Latitude + point2.Latitude) / 2;
            var midLon = (point1.Longitude + point2.Longitude) / 2;

            return new Location(midLat, midLon);
        }
    }
}
