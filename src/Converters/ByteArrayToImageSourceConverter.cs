using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Shows image bytes as an image; anything else gives no image.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is byte[] bytes ? ImageSource.FromStream(() => new MemoryStream(bytes)) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
