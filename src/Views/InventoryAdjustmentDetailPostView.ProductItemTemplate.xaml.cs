/*
 * Builds the row template for product items, where a factory lambda lays out each item's Name and
 * Code side by side as two labels bound to the item's data.
 */
using Autofac;
using Newtonsoft.Json.Linq;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryAdjustmentDetailPostView : ContentPage
    {
        private static DataTemplate CreateProductItemTemplate()
        {
            // The lambda runs once per created row, so each row gets its own layout and labels
            // rather than sharing instances.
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
                // The binding is by path, so it reads Name from whatever object the row's
                // BindingContext holds.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                layout.Children.Add(nameLabel);

                // Fixed widths of 600 and 500 plus end alignment push the code toward the row's
                // right edge after the name column.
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
