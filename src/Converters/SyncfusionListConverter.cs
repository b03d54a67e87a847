using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class SyncfusionListConverter : IValueConverter
    {
        /// <summary>
        /// The commands fed by the list's events take the event args themselves, so the value
        /// passes through unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
