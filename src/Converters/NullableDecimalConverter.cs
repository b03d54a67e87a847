using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class NullableDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Empty text gives null and a number gives a decimal; other text passes through.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return decimal.TryParse(text, out var converted) ? converted : value;
        }
    }
}
