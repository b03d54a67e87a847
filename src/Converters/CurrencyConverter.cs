/*
 * Shows a currency as its symbol or its code, per the settings service's
 * ShowCurrencySymbolSetting, which is read again on every conversion.
 */
using System;
using System.Globalization;
using LorroTix.Bootstrap;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Xamarin.Forms;

namespace LorroTix.Converters
{
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var showCurrencySymbol = AppContainer.Resolve<ISettingsService>().ShowCurrencySymbolSetting;
            if (value is Currency currency)
            {
                return !showCurrencySymbol ? currency.Code : currency.Symbol;
            }
            // Any value that is not a Currency must be a BaseModel; another type throws
            // InvalidCastException, and null throws NullReferenceException on the property read.
            var baseModel = (BaseModel)value;
            return !showCurrencySymbol ? baseModel.CurrencyCode : baseModel.CurrencySymbol;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
