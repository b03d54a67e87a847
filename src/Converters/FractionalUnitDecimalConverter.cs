using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class FractionalUnitDecimalConverter : IValueConverter
    {
        /// <summary>
        /// Whether the product on the open line is sold in fractions. The line forms set it when
        /// the product changes; every instance shares it.
        /// </summary>
        public static bool FractionalUnit { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A quantity shows two decimals for a fractional unit and none otherwise, as the
            // view models round it.
            if (value is decimal quantity)
            {
                return Math.Round(quantity, FractionalUnit ? 2 : 0, MidpointRounding.AwayFromZero);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Empty text gives null where the page passes "Required" (the transfer lines, whose [Required]
            // Quantity then refuses it, as NullableDecimalConverter lets the adjustment line's); elsewhere
            // it, like other text that is not a number, becomes 0, as in DecimalConverter: the purchase
            // invoice's totals read a line's Quantity.Value.
            if ((parameter as string) == "Required" && string.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return decimal.TryParse(value as string, out var converted) ? converted : 0;
        }
    }
}
