/*
 * Builds in code a popup header template: a padded stack holding one bold, centred, word-wrapping
 * title whose text comes from a binding.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class ProductFormView : ContentPage
    {
        private DataTemplate CreateTaxesPopupHeaderTemplate()
        {
            // The factory runs on each instantiation, so every header gets its own label and
            // layout.
            return new DataTemplate(() =>
            {
                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black
                };
                // The path resolves against the header's binding context.
                titleLabel.SetBinding(Label.TextProperty, "TaxesPopupTitle");

                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                headerLayout.Children.Add(titleLabel);

                return headerLayout;
            });
        }
    }
}
