using System.Globalization;
using System.Windows.Data;
using Telerik.Windows.Controls.Map;

namespace MappingTools.Helper
{
    /// <summary>
    /// Latitude and longitude (double?) to the map location of an item; no location while either
    /// is missing.
    /// </summary>
    public class LocationConverter : IMultiValueConverter
    {
        public object? Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values is [double latitude, double longitude] ? new Location(latitude, longitude) : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
