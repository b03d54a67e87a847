/*
 * Supplies the row template for this page's name/code pick-lists, laying out each item's Name and
 * Code side by side in a horizontal row.
 */
using LorroTix.Behaviors;
using LorroTix.ViewModels;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class PurchaseReturnDetailFormView : ContentPage
    {
        // Item row for the name/code pick-lists: name on the left, code right-aligned.
        private DataTemplate CreateNameCodeItemTemplate()
        {
            // The factory lambda runs for each row the list creates, so every row gets its own
            // label instances whose bindings resolve against that row's item.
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
                // The binding path is a plain string, so renaming the item's Name property breaks
                // this only at runtime.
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

                // Children are laid out in the order given, so the name comes first and the code
                // after it.
                return new StackLayout
                {
                    Padding = new Thickness(2, 0, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { nameLabel, codeLabel }
                };
            });
        }
    }
}
