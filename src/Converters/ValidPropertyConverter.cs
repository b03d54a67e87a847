using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class ValidPropertyConverter : IValueConverter
    {
        /// <summary>
        /// Takes the errors of one property (the validator's indexer) and gives true when there is
        /// at least one, so the page can show the error.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as IEnumerable<string>)?.Any() ?? false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
