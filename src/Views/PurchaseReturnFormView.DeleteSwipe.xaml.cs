/*
 * Builds the template for the red delete control that appears when a row of listView is swiped. It
 * nests a 28-unit delete icon in a tappable red grid, inside a white-outlined frame, inside a
 * padded root grid. A tap runs DeleteCommand from listView's binding context, and both the red
 * grid and the frame follow the row item's IsEnabled.
 */
using Autofac;
using LorroTix.ViewModels;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class PurchaseReturnFormView : ContentPage
    {
        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory runs once for each realized row, so each row gets its own controls and
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = "Delete.png"
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                imageGrid.Children.Add(deleteImage);

                var deleteTap = new TapGestureRecognizer();
                // The explicit source is needed because the template's inherited binding context
                // is the row item, so a plain path would look for DeleteCommand on the item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // The path "." passes listView itself, not the swiped item, as the command
                // parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // With no source, this resolves against the row item.
                deleteGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                // The shadow is drawn only on Android and UWP.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = deleteGrid
                };
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

                var rootGrid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };
                rootGrid.Children.Add(frame);

                return rootGrid;
            });
        }
    }
}
