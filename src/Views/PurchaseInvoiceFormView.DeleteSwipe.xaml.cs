/*
 * Builds a data template in which each instance is a red, tappable panel with a centred delete
 * icon, wrapped in a frame and an outer grid. Tapping the panel runs the DeleteCommand taken from
 * the list view's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    public partial class PurchaseInvoiceFormView : ContentPage
    {
        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory runs once for each created instance, so every instance gets its own
            // recognizer and views.
            return new DataTemplate(() =>
            {
                var deleteTap = new TapGestureRecognizer();
                // The path starts at listView itself, so the command comes from the list view's
                // binding context rather than the item the template is applied to.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // With the path "." and listView as source, the parameter is the list view object
                // itself.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = "Delete.png"
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                iconGrid.Children.Add(deleteImage);

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // With no source given, IsEnabled is read from the template content's own binding
                // context, and TwoWay writes changes back to it.
                deleteGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(iconGrid);

                // The shadow is enabled on Android and UWP only.
                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = deleteGrid
                };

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
