using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class UtcToLocalDateTimeConverter : IValueConverter
    {
        /// <summary>
        /// Shows a date the server keeps in UTC in the device's time. A date of unspecified kind
        /// counts as UTC; anything that is not a date passes through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToLocalTime() : value;
        }

        /// <summary>
        /// A date picked on the device goes back to UTC.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToUniversalTime() : value;
        }
    }
}
