/*
 * Builds the purchase return detail page and supplies a row template for a purchase-tax list. The
 * constructor loads the XAML layout. CreatePurchaseTaxItemTemplate returns a DataTemplate whose
 * rows each show a red delete tile. Tapping a tile runs PurchaseTaxDeleteCommand, taken from the
 * binding context of purchaseTaxesListView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Behaviors;
using LorroTix.Models;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReturnDetailFormView : ContentPage
    {
        public PurchaseReturnDetailFormView()
        {
            // InitializeComponent builds the XAML-declared controls and assigns named fields such
            // as purchaseTaxesListView, which the template bindings use as their source.
            InitializeComponent();
        }

        private DataTemplate CreatePurchaseTaxItemTemplate()
        {
            // The factory lambda runs once per created row, so each row gets its own controls and
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                var deleteTap = new TapGestureRecognizer();
                // The command is read from the list view's BindingContext rather than the row's
                // item, because each row's context is its own item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.PurchaseTaxDeleteCommand", source: purchaseTaxesListView));
                // Path "." with an explicit source resolves to the source itself, so the parameter
                // is the list view object.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding(".", source: purchaseTaxesListView));

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    Source = ImageSource.FromFile("Delete.png"),
                    WidthRequest = 28d
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                iconGrid.Children.Add(deleteImage);

                var tileGrid = new Grid
                {
                    Padding = new Thickness(10d, 10d, 10d, 10d),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // Attaching the tap to the padded tile makes the whole red area tappable, not just
                // the 28-unit icon.
                tileGrid.GestureRecognizers.Add(deleteTap);
                tileGrid.Children.Add(iconGrid);

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1d, 10d, 1d, 1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = tileGrid
                };

                var root = new Grid
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(2d)
                };
                root.Children.Add(frame);
                return root;
            });
        }
    }
}
