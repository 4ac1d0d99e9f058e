/*
 * Hosts a Telerik map whose three visualization layers show a view model's ZRM/ZRS measurements
 * and ZDR items, driven by messages from the messenger. Load messages bind the layers and can zoom
 * to fit the data. Move-to messages recentre the map on one item. Export messages write the map to
 * a PNG, either through a save dialog or to a path given in the message, which is answered with a
 * success flag. Once SetMapDataChangedHandler is called, property changes on the view model reset
 * the matching layer on the UI thread.
 */
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Map;

namespace MappingTools.Controls
{
    /// <summary>
    /// Construction	
    /// <see cref="RadMap.VisualizationLayers" /> <see cref="VisualizationLayer" />
    /// <see cref="InformationLayer" />
    /// </summary>
    public partial class MapControl : UserControl
    {
        /// <summary>
        /// Resolves to null whenever DataContext is not a MapViewModel, so the ?. click handlers
        /// then do nothing and the ! uses throw.
        /// </summary>
        private MapViewModel? ViewModel => DataContext as MapViewModel;

        public MapControl()
        {
            InitializeComponent();
            DataContext = this;

            // A click on a marker selects its row: ZRM/ZRS markers through the first command, the
            // ZDR dots and labels through the second.
            mapVisualizationLayer.SelectionChanged += (_, args) => ViewModel?.MeasurementSelectedCommand.Execute(args);
            mapVisualizationLayerZdr.SelectionChanged += (_, args) => ViewModel?.MeasurementZdrSelectedCommand.Execute(args);
            mapVisualizationLayerZdrInfo.SelectionChanged += (_, args) => ViewModel?.MeasurementZdrSelectedCommand.Execute(args);

            // WeakReferenceMessenger throws if a recipient registers twice for one message type,
            // so each registration is guarded; the weak reference means the control needs no
            // explicit unregister to be collected.
            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementsLoadedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementsLoadedMessage>(this, MapDataLoadedHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<ExportMapAsImageMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ExportMapAsImageMessage>(this, ExportMapAsImageHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<SaveMapImageMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<SaveMapImageMessage>(this, SaveMapAsImageHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementsMoveToMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementsMoveToMessage>(this, MapMeasurementsMoveToHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementsZdrMoveToMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapMeasurementsZdrMoveToMessage>(this,
                    MapMeasurementsZdrMoveToHandler);
            }
        }

        // FRONTEND

        private void MapMeasurementsMoveToHandler(object recipient, MapMeasurementsMoveToMessage message)
        {
            // The map moves only when the message, its item and both GPS coordinates are present;
            // anything missing leaves the centre unchanged.
            if (message is not null && message.Value is not null)
            {
                if (message.Value.GPSLat.HasValue)
                {
                    if (message.Value.GPSLong.HasValue)
                    {
                        radMap.Center = new Location(message.Value.GPSLat.Value, message.Value.GPSLong.Value);
                    }
                }
            }
        }

        private void MapMeasurementsZdrMoveToHandler(object recipient, MapMeasurementsZdrMoveToMessage message)
        {
            if (message is not null && message.Value is not null)
            {
                // Requires both InfoLat and InfoLng to be set, since Nullable.Value throws when
                // either is empty.
                radMap.Center = new Location(message.Value.InfoLat!.Value,
                    message.Value.InfoLng!.Value);
            }
        }

        // STANDALONE

        private void ExportMapAsImageHandler(object recipient, ExportMapAsImageMessage message)
        {
            // The short date has its dots swapped for underscores, so a dd.MM.yyyy date gives
            // map_dd_MM_yyyy.png.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "PNG image (*.png)|*.png",
                FileName = @"map_" + DateTime.Now.ToShortDateString().Replace(".", "_") + ".png"
            };

            // ShowDialog returns a nullable bool; cancelling or closing the dialog skips the
            // export entirely.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    radMap.ExportToImage(saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    // A failed export is reported to the user through an AlertMessage rather than
                    // rethrown; the exception details are not passed on.
                    WeakReferenceMessenger.Default.Send(new AlertMessage(Properties.Text.Err_Title, Properties.Text.Err_Export_Failed));
                }
            }
        }

        /// <summary>
        /// Request/reply variant with no dialog: the sender picks the path and receives true or
        /// false instead of an exception.
        /// </summary>
        private void SaveMapAsImageHandler(object recipient, SaveMapImageMessage message)
        {
            try
            {
                radMap.ExportToImage(message.TargetFileName);
                message.Reply(true);
            }
            catch (Exception ex)
            {
                message.Reply(false);
            }
        }

        public void SetMapDataChangedHandler()
        {
            // Must run after DataContext holds a MapViewModel; each call adds another
            // subscription, so repeated calls reset the layers repeatedly.
            ViewModel!.PropertyChanged += ViewModelOnPropertyChanged;
        }

        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.Measurements))
            {
                // Invoke marshals the reset onto the UI thread when the view model raises from a
                // worker thread, and blocks the raiser until it finishes.
                Dispatcher.Invoke(() =>
                {
                    mapVisualizationLayer.ResetItems();
                });
            }

            // A MeasurementsZdr change resets only the info layer, not the ZDR dot layer.
            if (e.PropertyName == nameof(ViewModel.MeasurementsZdr))
            {
                Dispatcher.Invoke(() =>
                {
                    mapVisualizationLayerZdrInfo.ResetItems();
                });
            }
        }


        private async void MapDataLoadedHandler(object o, MapMeasurementsLoadedMessage mapMeasurementsLoadedMessage)
        {
            // Invoke<Task> runs the lambda on the UI thread and hands back its Task, which is then
            // awaited.
            await Dispatcher.Invoke<Task>(async () =>
            {
                mapVisualizationLayer.ItemsSource = ViewModel!.Measurements;
                // Zooming needs at least one item and a message that asks for it; otherwise only
                // the items source is replaced.
                if (ViewModel.Measurements.Any() && mapMeasurementsLoadedMessage.ZoomToRect)
                {
                    var viewResult = mapVisualizationLayer.GetBestView(ViewModel.Measurements.Cast<object>());
                    viewResult.MapControl = radMap;
                    radMap.Center = viewResult.Center;
                    radMap.ZoomLevel = viewResult.ZoomLevel;
                }

                mapVisualizationLayerZdr.ItemsSource = ViewModel.MeasurementsZdr;
                if (ViewModel.MeasurementsZdr.Any() && mapMeasurementsLoadedMessage.ZoomToRect)
                {
                    // This block runs after the measurement zoom, so when both sets exist the ZDR
                    // extent decides the final centre and zoom.
                    var rect = GetBoundingRect(ViewModel.MeasurementsZdr.ToList());
                    // A LocationRect computes Center and ZoomLevel against its MapControl, so the
                    // map is attached before those are read.
                    rect.MapControl = radMap;
                    var viewResult =
                        mapVisualizationLayerZdr.GetBestView(mapVisualizationLayerZdr.ItemsSource.Cast<object>());
                    viewResult.MapControl = radMap;
                    radMap.Center = rect.Center;
                    radMap.ZoomLevel = rect.ZoomLevel;
                }

                mapVisualizationLayerZdrInfo.ItemsSource = ViewModel.MeasurementsZdr;
            });
        }

        private void radMap_InitializeCompleted(object sender, EventArgs e)
        {
            // Binds all three layers once the map is ready, like the load handler but without
            // zooming.
            mapVisualizationLayer.ItemsSource = ViewModel!.Measurements;
            mapVisualizationLayerZdr.ItemsSource = ViewModel!.MeasurementsZdr;
            mapVisualizationLayerZdrInfo.ItemsSource = ViewModel!.MeasurementsZdr;
        }

        private LocationRect GetBoundingRect(List<MapMeasurementZdr> items)
        {
            // Builds the box from start coordinates, with the north-west corner at (MaxLat,
            // MinLong) and the south-east corner at (MinLat, MaxLong); starts at (50,14) and
            // (49,16) give (50,14) to (49,16). Max and Min throw on an empty list, and Value
            // throws on a missing start.
            double MaxLat = items.Max(loc => loc.StartLat!.Value);
            double MinLat = items.Min(loc => loc.StartLat!.Value);
            double MinLong = items.Min(loc => loc.StartLong!.Value);
            double MaxLong = items.Max(loc => loc.StartLong!.Value);
            return new LocationRect(new Location(MaxLat, MinLong), new Location(MinLat, MaxLong));
        }
    }
}
