using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace MappingTools.Helper
{
    /// <summary>
    /// A picture's file path to an image read fully at load, so the file stays free to be replaced
    /// or deleted while it is shown.
    /// </summary>
    public class ImageFileConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string fileName || !File.Exists(fileName))
            {
                return null;
            }

            // A file that is no image shows nothing, as a failed conversion of the path would.
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(fileName);
                image.EndInit();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
