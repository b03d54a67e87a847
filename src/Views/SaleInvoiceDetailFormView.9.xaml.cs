/*
 * Code-behind for a page whose XAML is compiled at build time, plus a factory for a sale-tax list
 * item template. Each item renders as a framed red panel holding a centered delete icon, and a tap
 * anywhere on that panel runs a delete command found through the sale taxes list view's binding
 * context.
 */
using LorroTix.Common;
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleInvoiceDetailFormView : ContentPage
    {
        public SaleInvoiceDetailFormView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateSaleTaxItemTemplate()
        {
            // The factory runs once per realized item, so each item gets its own grid, frame and
            // tap recognizer instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var outerGrid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1, 10, 1, 1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };

                var contentGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var deleteTap = new TapGestureRecognizer();
                // Using the list view as the binding source leaves the item's own context, so the
                // command is looked up on the list view's BindingContext rather than on the tax
                // item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SaleTaxDeleteCommand", source: saleTaxesListView));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding(".", source: saleTaxesListView));
                // The recognizer sits on the whole colored grid, so a tap on the padding around
                // the icon triggers the delete too.
                contentGrid.GestureRecognizers.Add(deleteTap);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    Source = ImageSource.FromFile("Delete.png"),
                    WidthRequest = 28
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                iconGrid.Children.Add(deleteImage);
                contentGrid.Children.Add(iconGrid);
                frame.Content = contentGrid;
                outerGrid.Children.Add(frame);
                return outerGrid;
            });
        }
    }
}
