using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        /// <summary>
        /// True when the text has something in it, so a label shows only then.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
