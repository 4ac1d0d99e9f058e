// Stand-in for Telerik UI for WPF: RadMap without map tiles. Its layers lie on top of each other
// and place their items by MapLayer.Location around the map's Center at its ZoomLevel; a click on
// an item changes the layer's selection.
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls
{
    public class RadMap : ItemsControl
    {
        public const double MinZoomLevel = 1;
        public const double MaxZoomLevel = 20;

        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(nameof(Center),
            typeof(Location), typeof(RadMap),
            new FrameworkPropertyMetadata(new Location(), FrameworkPropertyMetadataOptions.AffectsArrange, OnViewChanged));

        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(nameof(ZoomLevel),
            typeof(double), typeof(RadMap),
            new FrameworkPropertyMetadata(MinZoomLevel, FrameworkPropertyMetadataOptions.AffectsArrange, OnViewChanged,
                (_, value) => Math.Clamp((double)value, MinZoomLevel, MaxZoomLevel)));

        private bool _initialized;

        public RadMap()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
            Background = Brushes.Transparent;
            ClipToBounds = true;
            Loaded += (_, _) =>
            {
                if (!_initialized)
                {
                    _initialized = true;
                    InitializeCompleted?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler? InitializeCompleted;

        public Location Center
        {
            get => (Location)GetValue(CenterProperty);
            set => SetValue(CenterProperty, value);
        }

        public double ZoomLevel
        {
            get => (double)GetValue(ZoomLevelProperty);
            set => SetValue(ZoomLevelProperty, value);
        }

        /// <summary>
        /// Writes what the map shows now as a PNG file.
        /// </summary>
        public void ExportToImage(string fileName)
        {
            var dpi = VisualTreeHelper.GetDpi(this);
            var bitmap = new RenderTargetBitmap(
                Math.Max(1, (int)Math.Ceiling(ActualWidth * dpi.DpiScaleX)),
                Math.Max(1, (int)Math.Ceiling(ActualHeight * dpi.DpiScaleY)),
                dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
            bitmap.Render(this);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using var stream = File.Create(fileName);
            encoder.Save(stream);
        }

        /// <summary>
        /// A location's place in this control at the current centre and zoom level.
        /// </summary>
        internal Point ToScreen(Location location)
        {
            var scale = 256 * Math.Pow(2, ZoomLevel);
            var (x, y) = MapProjection.ToWorld(location);
            var (cx, cy) = MapProjection.ToWorld(Center);
            return new Point((x - cx) * scale + ActualWidth / 2, (y - cy) * scale + ActualHeight / 2);
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (var layer in ((RadMap)d).Items.OfType<MapLayerBase>())
            {
                layer.InvalidatePanel();
            }
        }
    }

    public class VisualizationLayer : MapLayerBase
    {
    }

    public class InformationLayer : MapLayerBase
    {
    }

    /// <summary>
    /// An items control over the whole map whose items are placed by MapLayer.Location, set on the
    /// item or on the root of its template. A click on an item selects it, a click on a selected
    /// item deselects it, and SelectionChanged tells which.
    /// </summary>
    public abstract class MapLayerBase : ItemsControl
    {
        private readonly List<object> _selectedItems = new();

        protected MapLayerBase()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(MapLayerPanel)));
        }

        public event SelectionChangedEventHandler? SelectionChanged;

        internal RadMap? Map => ItemsControlFromItemContainer(this) as RadMap ?? Parent as RadMap;

        /// <summary>
        /// Builds the items again after the bound collection was replaced or changed in place.
        /// </summary>
        public void ResetItems()
        {
            Items.Refresh();
            InvalidatePanel();
        }

        /// <summary>
        /// The rectangle around the given items' locations; items without one are left out.
        /// </summary>
        public LocationRect GetBestView(IEnumerable<object> items)
        {
            // Items set just before have no containers, and so no locations, until layout ran.
            UpdateLayout();
            var locations = items
                .Select(item => ItemContainerGenerator.ContainerFromItem(item) ?? item)
                .Select(MapLayer.FindLocation)
                .Where(location => location.HasValue)
                .Select(location => location!.Value)
                .ToList();
            if (locations.Count == 0)
            {
                return new LocationRect(Map?.Center ?? new Location(), Map?.Center ?? new Location());
            }

            return new LocationRect(
                new Location(locations.Max(l => l.Latitude), locations.Min(l => l.Longitude)),
                new Location(locations.Min(l => l.Latitude), locations.Max(l => l.Longitude)));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.OriginalSource is not DependencyObject element || ContainerFromElement(this, element) is not { } container)
            {
                return;
            }

            var item = ItemContainerGenerator.ItemFromContainer(container);
            var deselected = _selectedItems.Remove(item);
            if (!deselected)
            {
                _selectedItems.Add(item);
            }

            var changed = new List<object> { item };
            var none = new List<object>();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
                deselected ? changed : none, deselected ? none : changed) { Source = this });
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Items that left the layer leave its selection.
            _selectedItems.RemoveAll(item => !Items.Contains(item));
        }

        internal void InvalidatePanel()
        {
            if (ItemsHost() is { } panel)
            {
                panel.InvalidateArrange();
            }
        }

        private Panel? ItemsHost()
        {
            return FindPanel(this);

            static Panel? FindPanel(DependencyObject element)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    var child = VisualTreeHelper.GetChild(element, i);
                    if (child is MapLayerPanel panel)
                    {
                        return panel;
                    }

                    if (FindPanel(child) is { } found)
                    {
                        return found;
                    }
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Places each child so that its centre lies on its location; a child without one lies at the
    /// top left.
    /// </summary>
    internal class MapLayerPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var map = (ItemsControl.GetItemsOwner(this) as MapLayerBase)?.Map;
            foreach (UIElement child in InternalChildren)
            {
                var size = child.DesiredSize;
                var location = MapLayer.FindLocation(child);
                var point = map != null && location.HasValue ? map.ToScreen(location.Value) : new Point(size.Width / 2, size.Height / 2);
                child.Arrange(new Rect(new Point(point.X - size.Width / 2, point.Y - size.Height / 2), size));
            }

            return finalSize;
        }
    }
}

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// The attached location of an item in a map layer.
    /// </summary>
    public static class MapLayer
    {
        public static readonly DependencyProperty LocationProperty = DependencyProperty.RegisterAttached("Location",
            typeof(Location?), typeof(MapLayer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static Location? GetLocation(DependencyObject element) => (Location?)element.GetValue(LocationProperty);

        public static void SetLocation(DependencyObject element, Location? value) => element.SetValue(LocationProperty, value);

        /// <summary>
        /// The location set on an item container or on the root of the template it shows.
        /// </summary>
        internal static Location? FindLocation(object item)
        {
            if (item is not DependencyObject element)
            {
                return null;
            }

            if (GetLocation(element) is { } location)
            {
                return location;
            }

            return element is Visual && VisualTreeHelper.GetChildrenCount(element) > 0
                ? GetLocation(VisualTreeHelper.GetChild(element, 0))
                : null;
        }
    }
}
