using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.TransferOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferOutPostView : ContentPage
    {
        public TransferOutPostView()
        {}

        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // The factory runs once per swipe panel it creates, so each row gets its own elements,
            // bindings and gesture recognizer.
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
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2f,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White
                };
                // Frame and delete grid both follow the row's IsEnabled, so clearing that flag
                // disables the tap.
                frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                var deleteGrid = new Grid
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                deleteGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

                var tapGesture = new TapGestureRecognizer();
                // Sourced from the list view so the command is the page's DeleteCommand rather
                // than a member of the row item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // The parameter is the list view itself, not the row item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));
                deleteGrid.GestureRecognizers.Add(tapGesture);

                var iconGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                var deleteImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Source = ImageSource.FromFile("Delete.png")
                };
                Grid.SetRow(deleteImage, 0);
                Grid.SetColumn(deleteImage, 0);

                iconGrid.Children.Add(deleteImage);
                deleteGrid.Children.Add(iconGrid);
                frame.Content = deleteGrid;
                outerGrid.Children.Add(frame);
                return outerGrid;
            });
        }
    }
}
