/*
 * Builds the taxes popup header as a data template whose factory creates a padded stack holding
 * one bold, word-wrapped, centered title label bound to TaxesPopupTitle.
 */
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleOrderDetailFormView : ContentPage
    {
        private DataTemplate CreateTaxesPopupHeaderTemplate()
        {
            // The factory runs on each instantiation, so every header gets its own layout and
            // label.
            return new DataTemplate(() =>
            {
                var headerLayout = new StackLayout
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
                // The path resolves against the header's BindingContext; if that property is
                // missing, the title stays empty.
                titleLabel.SetBinding(Label.TextProperty, "TaxesPopupTitle");

                headerLayout.Children.Add(titleLabel);
                return headerLayout;
            });
        }
    }
}
