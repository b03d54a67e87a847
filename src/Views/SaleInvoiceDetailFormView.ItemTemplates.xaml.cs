/*
 * Builds DataTemplates for lookup lists in which each item shows one label bound to either the
 * Name or the Description property of that item.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        private static DataTemplate CreateNameItemTemplate()
        {
            // The factory runs once for each item, so every row gets its own layout and label.
            return new DataTemplate(() => CreateLookupItemView("Name"));
        }

        private static DataTemplate CreateDescriptionItemTemplate()
        {
            return new DataTemplate(() => CreateLookupItemView("Description"));
        }

        private static View CreateLookupItemView(string path)
        {
            var layout = new StackLayout
            {
                Padding = new Thickness(2, 0, 0, 2),
                Orientation = StackOrientation.Vertical
            };

            var label = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 500
            };
            // The path is resolved against each row's binding context, which is the list item
            // itself.
            label.SetBinding(Label.TextProperty, path);

            layout.Children.Add(label);
            return layout;
        }
    }
}
