/*
 * Builds the delete swipe template for this page's list: each row gets a padded grid holding a
 * white-outlined frame with a red tile and a centered 28×28 delete icon. Tapping the tile runs the
 * DeleteCommand found on the list view's binding context, not on the row item. The frame and the
 * tile take their enabled state from the row item's IsEnabled.
 */
using Xamarin.Forms;


namespace LorroTix.Views
{
    public partial class SaleReturnFormView : ContentPage
    {
        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory runs for each swipe view created, so every row gets its own element tree
            // and tap recognizer.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                // A shadow is only requested on Android and UWP; on other platforms the frame is
                // drawn flat.
                var view = new Frame
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };
                // The path resolves against the row item, which is the template's binding context.
                view.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                var gridLayout = new Grid();
                gridLayout.Padding = new Thickness(10, 10, 10, 10);
                gridLayout.BackgroundColor = Color.FromHex("#DC595F");
                gridLayout.HorizontalOptions = LayoutOptions.Fill;
                gridLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
                gridLayout.VerticalOptions = LayoutOptions.Fill;
                var tapGestureRecognizer = new TapGestureRecognizer();
                // Setting the list view as the source makes the path go through the list view's
                // own binding context, so every row reaches one shared DeleteCommand.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                gridLayout.GestureRecognizers.Add(tapGestureRecognizer);

                var imageLayout = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var image = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    Source = "Delete.png",
                    WidthRequest = 28
                };
                // Row and column 0 put the icon in the single cell of imageLayout, and its Center
                // options keep it in the middle of the red tile.
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);

                imageLayout.Children.Add(image);
                gridLayout.Children.Add(imageLayout);
                view.Content = gridLayout;
                grid.Children.Add(view);
                return grid;
            });
        }
    }
}
