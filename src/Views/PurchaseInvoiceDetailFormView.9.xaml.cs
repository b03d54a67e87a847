/*
 * Builds, in code, the data template for a sort header in the purchase tax list. The header is a
 * framed blue tile holding a 28 by 28 icon whose image comes from the bound item's SortIcon
 * property. Tapping the tile runs a sort command taken from purchaseTaxesListView's binding
 * context instead of from the item.
 */
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseInvoiceDetailFormView : ContentPage
    {
        private DataTemplate CreatePurchaseTaxSortTemplate()
        {
            // The factory runs each time the template is instantiated, so every header gets its
            // own controls and gesture recognizer.
            return new DataTemplate(() =>
            {
                var sortIcon = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d
                };
                Grid.SetRow(sortIcon, 0);
                Grid.SetColumn(sortIcon, 0);
                sortIcon.SetBinding(Image.SourceProperty, "SortIcon");

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                iconGrid.Children.Add(sortIcon);

                var sortTap = new TapGestureRecognizer();
                // The source is the list view rather than the cell's own context, so the path
                // reaches PurchaseTaxSortCommand on the list's binding context.
                sortTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.PurchaseTaxSortCommand", source: purchaseTaxesListView));
                // The "." path passes the list view itself as the command parameter.
                sortTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding(".", source: purchaseTaxesListView));

                var headerGrid = new Grid
                {
                    Padding = new Thickness(10d, 10d, 10d, 10d),
                    BackgroundColor = Color.FromHex("#009EDA"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The recognizer is on the padded header grid, so a tap anywhere on the tile
                // sorts, not only a tap on the icon.
                headerGrid.GestureRecognizers.Add(sortTap);
                headerGrid.Children.Add(iconGrid);

                // Shadow is on only for Android and UWP; on other platforms the white border alone
                // outlines the tile.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1d, 10d, 1d, 1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White,
                    Content = headerGrid
                };

                var container = new Grid
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(2d)
                };
                container.Children.Add(frame);
                return container;
            });
        }
    }
}
