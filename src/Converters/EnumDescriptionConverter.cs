using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class EnumDescriptionConverter : IValueConverter
    {
        /// <summary>
        /// Shows an enum value by its [Description], or by its name when it has none.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum enumValue)
            {
                var field = enumValue.GetType().GetField(enumValue.ToString());
                return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? enumValue.ToString();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
