/*
 * Builds the sale invoice detail page, hiding its navigation bar, and supplies a list-row template
 * showing a red delete tile. Tapping the tile runs the DeleteCommand found on the list view's
 * binding context, so deletion is handled there while each row only hosts the icon.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using LorroTix.Models;
using LorroTix.Repositories.Models;
using LorroTix.Services;
using LorroTix.Helpers.Utils;
using Newtonsoft.Json;
using LorroTix.Helpers;
using LorroTix.Cells;
using Acr.UserDialogs;
namespace LorroTix.Views
{
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        public SaleInvoiceDetailFormView() : base()
        {
            InitializeComponent();
            // Applies to this page only and runs after InitializeComponent has built the XAML
            // content.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory runs for each row the list creates, so every row gets its own grid,
            // frame, tap recognizer and image.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(2, 2, 2, 2),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var deleteTap = new TapGestureRecognizer();
                // The source is the list view rather than the row, because a row's binding context
                // is its item, which does not carry the delete command.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                deleteGrid.GestureRecognizers.Add(deleteTap);

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    Source = "Delete.png"
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                imageGrid.Children.Add(deleteImage);
                deleteGrid.Children.Add(imageGrid);
                // Nesting runs outer padded grid, frame, red filling grid, centered grid, icon.
                frame.Content = deleteGrid;
                grid.Children.Add(frame);
                return grid;
            });
        }
    }
}
