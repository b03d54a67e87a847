/*
 * Each call builds a fresh header view for the taxes popup: a padded stack holding one bold,
 * centered, wrapping title label.
 */
using System;

using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        // Header template of the taxes popup
        readonly Func<object> TemplateBuilder = () =>
        {
            var layout = new StackLayout
            {
                Padding = new Thickness(20, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 19,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black
            };
            // The text comes from TaxesPopupTitle on the binding context the view receives; a
            // misnamed path leaves the label empty without error.
            titleLabel.SetBinding(Label.TextProperty, new Binding("TaxesPopupTitle"));

            layout.Children.Add(titleLabel);
            // A new layout per call, so no header instance is shared between uses.
            return layout;
        };
    }
}
