/*
 * Builds in code the item template for the sale-tax list. Each item is a red, tappable panel with
 * a delete icon in the centre, wrapped in a frame and an outer padded grid. Tapping the panel runs
 * the delete command from the list's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class SaleQuotationDetailFormView : ContentPage
    {
        private DataTemplate CreateSaleTaxItemTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every item gets its own
            // controls and its own tap recognizer.
            return new DataTemplate(() =>
            {
                var deleteTap = new TapGestureRecognizer();
                // The source is saleTaxesListView, not the item, so the command comes from the
                // list's BindingContext rather than from the tax item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SaleTaxDeleteCommand", source: saleTaxesListView));
                // Path "." with the same source binds the parameter to saleTaxesListView itself,
                // not to the tapped item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                    new Binding(".", source: saleTaxesListView));

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28d,
                    WidthRequest = 28d,
                    Source = ImageSource.FromFile("Delete.png")
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                imageGrid.Children.Add(deleteImage);

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10d, 10d, 10d, 10d),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The tap is attached to the red padded grid, so its whole area accepts taps, not
                // just the 28-unit icon.
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1d, 10d, 1d, 1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    BorderColor = Color.White,
                    Content = deleteGrid
                };

                var rootGrid = new Grid
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(2d)
                };
                rootGrid.Children.Add(frame);
                return rootGrid;
            });
        }
    }
}
