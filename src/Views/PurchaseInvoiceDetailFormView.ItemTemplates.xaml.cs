/*
 * Builds list item templates that show one bound text value in a horizontal row. The name and
 * description templates differ only in the binding path they pass to the shared builder.
 */
using Autofac;
using Newtonsoft.Json;
using LorroTix.ViewModels;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class PurchaseInvoiceDetailFormView : ContentPage
    {
        private static DataTemplate CreateNameItemTemplate()
        {
            return CreateLabelItemTemplate("Name");
        }

        private static DataTemplate CreateDescriptionItemTemplate()
        {
            return CreateLabelItemTemplate("Description");
        }

        private static DataTemplate CreateLabelItemTemplate(string bindingPath)
        {
            // The factory lambda runs for each item created, so every row gets its own layout and
            // label.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                var label = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0)
                };
                // The path is resolved against each row's item.
                label.SetBinding(Label.TextProperty, new Binding(bindingPath));
                label.VerticalOptions = LayoutOptions.Center;
                label.WidthRequest = 500;

                layout.Children.Add(label);
                return layout;
            });
        }
    }
}
