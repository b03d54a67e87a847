/*
 * Builds a reusable list-row template that shows an item's Name and Code side by side. Each row is
 * a horizontal stack with the name on the left and the code, right-aligned, after it.
 */
namespace LorroTix.Views
{
    using Xamarin.Forms;
    public partial class SaleQuotationDetailFormView : global::Xamarin.Forms.ContentPage
    {
        private static global::Xamarin.Forms.DataTemplate CreateNameCodeItemTemplate()
        {
            // The factory lambda runs once for each row the template renders, so every row gets
            // its own label and layout instances.
            return new global::Xamarin.Forms.DataTemplate(() =>
            {
                var nameLabel = new global::Xamarin.Forms.Label
                {
                    Margin = new global::Xamarin.Forms.Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = global::Xamarin.Forms.Color.Black,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    WidthRequest = 600
                };
                // The "Name" path is resolved against each row's binding context at runtime and is
                // not checked at compile time.
                nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Name");

                var codeLabel = new global::Xamarin.Forms.Label
                {
                    // The 10-unit right margin mirrors the name label's 10-unit left margin.
                    Margin = new global::Xamarin.Forms.Thickness(0, 0, 10, 0),
                    FontSize = 14,
                    HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.End,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    WidthRequest = 500
                };
                codeLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Code");

                var itemLayout = new global::Xamarin.Forms.StackLayout
                {
                    Padding = new global::Xamarin.Forms.Thickness(2, 0, 0, 2),
                    Orientation = global::Xamarin.Forms.StackOrientation.Horizontal
                };
                // The order of adding children sets the on-screen order, name first and then code.
                itemLayout.Children.Add(nameLabel);
                itemLayout.Children.Add(codeLabel);
                return itemLayout;
            });
        }
    }
}
