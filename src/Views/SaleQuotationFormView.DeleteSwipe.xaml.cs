/*
 * Builds the item template for a swipe-to-delete row: each item is a padded Grid wrapping a frame
 * whose content is a red tappable area with a centered delete icon. Tapping that area runs the
 * DeleteCommand on listView's binding context, and each item's IsEnabled property enables or
 * disables the frame and the area.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class SaleQuotationFormView : ContentPage
    {
        private DataTemplate CreateDeleteItemTemplate()
        {
            // The factory runs for each created item, so every item gets its own controls and its
            // own name scope.
            return new DataTemplate(() =>
            {
                var container = new Grid
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(2)
                };

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };
                // One-way, so the item's IsEnabled drives the frame and the frame never writes
                // back to the item.
                frame.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.OneWay);

                // Attaching the scope to container lets a name lookup on that item's root find the
                // frame under "frame", the same text as its StyleId.
                var nameScope = new NameScope();
                NameScope.SetNameScope(container, nameScope);
                ((INameScope)nameScope).RegisterName("frame", frame);

                var deleteArea = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromHex("#DC595F"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                deleteArea.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.OneWay);

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // The "." path with listView as source passes the listView itself as the
                // parameter, not the tapped item.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                deleteArea.GestureRecognizers.Add(deleteTap);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteIcon = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = ImageSource.FromFile("Delete.png")
                };
                Grid.SetRow(deleteIcon, 0);
                Grid.SetColumn(deleteIcon, 0);

                iconGrid.Children.Add(deleteIcon);
                deleteArea.Children.Add(iconGrid);
                // The frame holds the delete area, and the area holds the icon grid.
                frame.Content = deleteArea;
                container.Children.Add(frame);

                return container;
            });
        }
    }
}
