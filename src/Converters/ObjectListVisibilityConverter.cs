using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class ObjectListVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// True when the list has at least one item, so a card shows only then.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ICollection list && list.Count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
