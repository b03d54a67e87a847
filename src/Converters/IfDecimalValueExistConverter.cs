using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class IfDecimalValueExistConverter : IValueConverter
    {
        /// <summary>
        /// True when the value is a decimal other than zero, so a discount line shows only when
        /// there is a discount.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is decimal amount && amount != decimal.Zero;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
