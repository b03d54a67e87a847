using System;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class DecimalConverter : IValueConverter
    {
        /// <summary>
        /// This is static, so every DecimalConverter instance shares it. It is zero until the company
        /// selector sets it to the active company's DecimalPlaces.
        /// </summary>
        public static int Decimals { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is decimal)
            {
                // Midpoints round away from zero. For example, 2.345 with Decimals 2 shows as
                // 2.35, not 2.34.
                return Math.Round((decimal)value, DecimalConverter.Decimals, MidpointRounding.AwayFromZero);
            }


            if (value is decimal?)
            {
                return Math.Round(((decimal?)value).HasValue ? ((decimal?)value).Value : decimal.Zero, DecimalConverter.Decimals, MidpointRounding.AwayFromZero);
            }

            // Null and non-decimal values are returned unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal converted; 

            // Parsing uses the current culture. Null or unparseable text becomes 0.
            if (decimal.TryParse(value as string, out converted))
            {
                return converted;
            }

            return 0;
        }
    }
}
