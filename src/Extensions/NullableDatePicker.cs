using System;
using Xamarin.Forms;

namespace LorroTix.Extensions
{
    /// <summary>
    /// A date picker whose date can be empty: NullableDate is null until a date is picked, and a
    /// date set on it shows in the picker.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if (newValue is DateTime date)
                    {
                        ((NullableDatePicker)bindable).Date = date;
                    }
                });

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        public NullableDatePicker()
        {
            DateSelected += (sender, e) => NullableDate = e.NewDate;
        }
    }
}
