namespace LorroTix.Views.TransferIn
{
    using LorroTix.Core.Paged;
    using LorroTix.Extensions;
    using LorroTix.Behaviors;

    using Syncfusion.ListView.XForms;
    using Syncfusion.SfPullToRefresh.XForms;
    using Xamarin.Forms;
    using ListViewParameter = LorroTix.Services.ListViewParameterHelper;
    using LorroTix.ViewModels.TransferIn;

    public partial class TransferInListView
    {
        public TransferInListView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateRightSwipeTemplate()
        {
            // The factory runs for each swipe view it creates, so each gets its own recognizer and
            // controls.
            return new DataTemplate(() =>
            {
                var deleteTap = new TapGestureRecognizer();
                // The swiped row's context is the item, so the command is read from the list
                // view's BindingContext, the page's view model.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
                // Path "." passes the list view itself, not the swiped item, as the command
                // parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: listView));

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
                // The tap sits on the whole red grid, so its padding is tappable too.
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                // Only Android and UWP get a frame shadow; every other platform, iOS included,
                // gets none.
                bool hasShadow;
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                    case Device.UWP:
                        hasShadow = true;
                        break;
                    default:
                        hasShadow = false;
                        break;
                }

                var frame = new Frame
                {
                    StyleId = "frame",
                    Margin = new Thickness(1d),
                    Padding = new Thickness(1d),
                    CornerRadius = 2f,
                    HasShadow = hasShadow,
                    OutlineColor = Color.White,
                    Content = deleteGrid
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
