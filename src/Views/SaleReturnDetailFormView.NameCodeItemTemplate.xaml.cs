/*
 * Builds a list-row template that shows an item's Name on the left and its Code right-aligned
 * beside it, in one horizontal row.
 */
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleReturnDetailFormView : ContentPage
    {
        private DataTemplate CreateNameCodeItemTemplate()
        {
            // The factory lambda runs for each row the template creates, so every row gets its own
            // labels, bound to that row's item.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                // The binding is by property name string, so the row's item must expose a Name
                // property for this label to show text.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var codeLabel = new Label
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                codeLabel.SetBinding(Label.TextProperty, "Code");

                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };
                // The order in which children are added sets their left-to-right order, so the
                // name comes before the code.
                layout.Children.Add(nameLabel);
                layout.Children.Add(codeLabel);
                return layout;
            });
        }
    }
}
