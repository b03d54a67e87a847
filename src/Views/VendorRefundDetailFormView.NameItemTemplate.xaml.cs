/*
 * Builds a data template in which each item renders as a horizontal row holding one black,
 * 500-wide label showing the item's Name.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class VendorRefundDetailFormView : ContentPage
    {
        private DataTemplate CreateNameItemTemplate()
        {
            // The factory runs once per generated item, so every row gets its own layout and label
            // instead of sharing one instance.
            return new DataTemplate(() =>
            {
                StackLayout layout = new StackLayout()
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal
                };

                Label label = new Label()
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 500,
                    FontSize = 18,
                    TextColor = Color.Black
                };
                // The path resolves against each row's binding context, which is the item being
                // displayed.
                label.SetBinding(Label.TextProperty, new Binding("Name"));

                layout.Children.Add(label);
                return layout;
            });
        }

    }
}
