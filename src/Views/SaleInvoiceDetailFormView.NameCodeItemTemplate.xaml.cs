/*
 * Builds the row template for a list of items, showing each item's Name and Code side by side.
 * Each row is a horizontal stack with two labels of fixed width, bound to those two properties of
 * the row's data.
 */
using Acr.UserDialogs;
using LorroTix.ViewModels;
using Xamarin.Forms;
using LorroTix.Services;
using Syncfusion.ListView.XForms;

namespace LorroTix.Views
{
    /// <summary>
    /// Sale invoice detail
    /// </summary>
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        private DataTemplate CreateNameCodeItemTemplate()
        {
            // The factory runs once for each row view created, so every row gets its own layout
            // and labels.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                var nameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 18,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 600
                };
                // The path is resolved against the row's BindingContext, which is the item that
                // row shows.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                layout.Children.Add(nameLabel);

                // The fixed widths of 600 and 500 keep names and codes in aligned columns across
                // rows.
                var codeLabel = new Label
                {
                    Margin = new Thickness(0, 0, 10, 0),
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500
                };
                codeLabel.SetBinding(Label.TextProperty, "Code");
                layout.Children.Add(codeLabel);

                return layout;
            });
        }
    }
}
