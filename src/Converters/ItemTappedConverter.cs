using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class ItemTappedConverter : IValueConverter
    {
        /// <summary>
        /// Gives the tapped item of a ListView tap; any other value passes through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ItemTappedEventArgs args ? args.Item : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
