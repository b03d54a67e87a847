using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class MenuIconConverter : IValueConverter
    {
        /// <summary>
        /// Gives the icon of a side menu group: the image file named after its menu item type, in
        /// lower case (Setup gives setup.png).
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : ImageSource.FromFile(value.ToString().ToLowerInvariant() + ".png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
