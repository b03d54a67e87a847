/*
 * Turns a bound value into true whenever it is not null, so zero or an empty string still gives
 * true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class ValidObjectConverter : IValueConverter
    {
        /// <summary>
        /// True when there is a value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back throws, so use this one-way only.
            throw new NotImplementedException();
        }
    }
}
