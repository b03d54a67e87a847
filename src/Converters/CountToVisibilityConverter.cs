/*
 * Turns an int count into a bool for binding; the parameter text picks whether a nonzero or a zero
 * count gives true, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class CountToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count = (int)value;
            return bool.Parse(parameter.ToString()) ?  count != 0 : count == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
