// Stand-in for Telerik UI for WPF: a geographic point and a rectangle of two points, with the
// view (centre and zoom level) that shows the rectangle in a map.
namespace Telerik.Windows.Controls.Map;

public struct Location
{
    public Location(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; set; }
    public double Longitude { get; set; }

    public override string ToString() => FormattableString.Invariant($"{Latitude},{Longitude}");
}

/// <summary>
/// The rectangle between two corners. Center and ZoomLevel are worked out against MapControl's
/// size: the highest zoom level at which the whole rectangle fits in the map.
/// </summary>
public class LocationRect
{
    public LocationRect()
    {
    }

    public LocationRect(Location location1, Location location2)
    {
        North = Math.Max(location1.Latitude, location2.Latitude);
        South = Math.Min(location1.Latitude, location2.Latitude);
        West = Math.Min(location1.Longitude, location2.Longitude);
        East = Math.Max(location1.Longitude, location2.Longitude);
    }

    public double North { get; }
    public double South { get; }
    public double West { get; }
    public double East { get; }

    public RadMap? MapControl { get; set; }

    public Location Center => new((North + South) / 2, (West + East) / 2);

    public double ZoomLevel
    {
        get
        {
            var width = MapControl?.ActualWidth > 0 ? MapControl.ActualWidth : 256;
            var height = MapControl?.ActualHeight > 0 ? MapControl.ActualHeight : 256;
            var (x1, y1) = MapProjection.ToWorld(new Location(North, West));
            var (x2, y2) = MapProjection.ToWorld(new Location(South, East));
            var spanX = Math.Max(Math.Abs(x2 - x1), 1e-12);
            var spanY = Math.Max(Math.Abs(y2 - y1), 1e-12);
            // World coordinates run 0..1, so at zoom z the world is 256 * 2^z pixels wide.
            var zoom = Math.Log2(Math.Min(width / (spanX * 256), height / (spanY * 256)));
            return Math.Clamp(Math.Floor(zoom), RadMap.MinZoomLevel, RadMap.MaxZoomLevel);
        }
    }
}

/// <summary>
/// Spherical Mercator, as web maps use: a location to world coordinates in 0..1.
/// </summary>
internal static class MapProjection
{
    public static (double X, double Y) ToWorld(Location location)
    {
        var latitude = Math.Clamp(location.Latitude, -85.05112878, 85.05112878) * Math.PI / 180;
        var x = (location.Longitude + 180) / 360;
        var y = 0.5 - Math.Log((1 + Math.Sin(latitude)) / (1 - Math.Sin(latitude))) / (4 * Math.PI);
        return (x, y);
    }
}
