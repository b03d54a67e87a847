/*
 * Builds a data template for the purchase return detail page in which each item is a coloured,
 * tappable tile showing a sort icon. Tapping a tile runs a command taken from the binding context
 * of the purchaseTaxesListView element and passes that list view as the parameter. The icon image
 * binds to the item's own SortIcon value.
 */
namespace LorroTix.Views
{
    using System.IO;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Extended;
    using Xamarin.Forms.Internals;
    using Syncfusion.XForms.ComboBox;
    using Syncfusion.XForms.Buttons;
    using Syncfusion.SfAutoComplete.XForms;
    using Syncfusion.ListView.XForms;
    using LorroTix.Models;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReturnDetailFormView : ContentPage
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs for each item the template creates, so every item gets its
            // own grid, frame, gesture recognizer and image.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                // Shadow is on only when the runtime platform is Android or UWP; on any other
                // platform the frame draws without one.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1, 10, 1, 1),
                    Padding = 1,
                    CornerRadius = 2,
                    HasShadow = Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "UWP",
                    OutlineColor = Color.White,
                };

                // Colour components 0, 158, 218 with alpha 255 make the tile fully opaque, and
                // Fill options stretch it over the frame so the whole tile takes taps.
                var innerGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgba(0, 158, 218, 255),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                };
                var tapGestureRecognizer = new TapGestureRecognizer();
                // Source is the list view rather than the item, so the path climbs through the
                // list view's binding context to reach the sort command.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = purchaseTaxesListView, Path = "BindingContext.PurchaseTaxSortCommand" });
                // With no Path, the bound value is the list view object itself.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = purchaseTaxesListView });
                innerGrid.GestureRecognizers.Add(tapGestureRecognizer);
                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                var dataTemplateImage = new Image();
                dataTemplateImage.SetValue(Grid.RowProperty, 0);
                dataTemplateImage.SetValue(Grid.ColumnProperty, 0);
                dataTemplateImage.SetValue(BackgroundColorProperty, Xamarin.Forms.Color.Transparent);
                dataTemplateImage.SetValue(HeightRequestProperty, 28d);
                // No Source here, so SortIcon resolves against each item's binding context.
                dataTemplateImage.SetBinding(Image.SourceProperty, new Binding("SortIcon"));
                dataTemplateImage.SetValue(WidthRequestProperty, 28d);
                iconGrid.Children.Add(dataTemplateImage);
                innerGrid.Children.Add(iconGrid);
                frame.Content = innerGrid;
                grid.Children.Add(frame);
                return grid;
            });
        }
    }
}
