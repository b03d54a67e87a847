/*
 * Builds a DataTemplate for stock movement list rows, where each row is a red card inside a
 * white-outlined Frame holding a centered delete icon. Tap recognizers take their commands from
 * listView's BindingContext, so the page's context supplies StockMovementDetailCommand and
 * DeleteCommand, while each row's own item is passed as the command parameter.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class StockMovementFormView : ContentPage
    {
        public StockMovementFormView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateStockMovementItemTemplate()
        {
            // The factory lambda runs for each row the template creates, so every row gets its own
            // image, grids and recognizers instead of sharing instances.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
                    Source = ImageSource.FromFile("Delete.png")
                };
                // Row and column 0 put the icon in the only cell of deleteGrid.
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var deleteGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                deleteGrid.Children.Add(deleteImage);

                var detailTap = new TapGestureRecognizer();
                // Using listView as the binding source reads the command from the list's
                // BindingContext rather than the row's, since a row's BindingContext is its item.
                detailTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.StockMovementDetailCommand", source: listView));
                // The "." path makes the parameter the row's bound item itself.
                detailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.DeleteCommand", source: listView));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding("."));

                var contentGrid = new Grid
                {
                    Padding = new Thickness(10d, 10d, 10d, 10d),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The detail recognizer sits on the card grid and the delete recognizer on the
                // delete icon grid, so each command is raised only from its own target.
                contentGrid.GestureRecognizers.Add(detailTap);
                deleteGrid.GestureRecognizers.Add(deleteTap);
                contentGrid.Children.Add(deleteGrid);

                // The shadow is turned on only on Android and UWP, so other platforms show none.
                var frame = new Frame
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = contentGrid
                };

                // The outer grid's margin and padding keep neighbouring cards apart.
                var itemGrid = new Grid
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(2d)
                };
                itemGrid.Children.Add(frame);

                return itemGrid;
            });
        }
    }
}
