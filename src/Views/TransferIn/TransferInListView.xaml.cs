/*
 * Builds the Transfer In page in code: a search bar above a pull-to-refresh list of transfer-in
 * rows. User actions reach the binding context by name, through bindings and
 * EventToCommandBehavior: AddCommand, FilterCommand, RefreshCommand, LoadMoreItemsCommand,
 * TransferInTappedCommand, SwipeCommand and DeleteCommand. The page holds no data or logic of its
 * own. The constructor runs InitializeComponent, which assigns listView before attaching the row
 * and swipe templates that read it.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;

namespace LorroTix.Views.TransferIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferInListView : ContentPage
    {
        private TransferInListView TransferInView;
        private SfPullToRefresh pullToRefresh;
        /// <summary>
        /// Read by the swipe template each time it builds a view, as the source for the delete
        /// bindings.
        /// </summary>
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        public TransferInListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lays out a two-row grid: an auto-sized search row and a content row that fills the rest.
        /// The list sits inside the pull-to-refresh, whose Refreshing event goes to RefreshCommand
        /// with the refresh control as parameter. Rows are 110 high on desktop and 100 elsewhere.
        /// Swiping opens 100 with a threshold of 50 on phones, and 200 with 100 on other idioms.
        /// AutoOnScroll calls LoadMoreItemsCommand with the list as parameter. Tap and Swiping
        /// event args pass through the LocalSyncfusionListConverter resource before reaching their
        /// commands.
        /// </summary>
        private void InitializeComponent()
        {
            TransferInView = this;
            Title = "Transfer In";

            var addItem = new ToolbarItem();
            addItem.SetBinding(MenuItem.CommandProperty, "AddCommand");
            addItem.Text = "Add";
            ToolbarItems.Add(addItem);

            var grid = new Grid { RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var searchLayout = new StackLayout { BackgroundColor = new OnPlatform<Color>() };

            var searchBar = new SearchBar
            {
                FontSize = 12,
                Placeholder = "Search"
            };
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "FilterCommand");
            searchBar.SetBinding(SearchBar.TextProperty, "filter", BindingMode.TwoWay);
            searchBar.PlaceholderColor = new OnPlatform<Color> { Android = Color.Black, iOS = Color.Black };
            searchBar.BackgroundColor = new OnPlatform<Color> { Android = Color.White, iOS = Color.White };
            searchBar.TextColor = new OnPlatform<Color> { Android = Color.Black, iOS = Color.Black };
            searchBar.CancelButtonColor = new OnPlatform<Color> { Android = Color.Black, iOS = Color.Black };
            searchLayout.Children.Add(searchBar);
            grid.Children.Add(searchLayout);

            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(contentLayout, 1);

            var noRecordLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            noRecordLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");
            noRecordLabel.Text = "No record found";
            contentLayout.Children.Add(noRecordLabel);

            pullToRefresh = new SfPullToRefresh
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsRefreshing = false,
                PullingThreshold = 150,
                TransitionMode = TransitionType.Push,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var refreshBehavior = new EventToCommandBehavior();
            refreshBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "RefreshCommand");
            refreshBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding(".", source: pullToRefresh));
            refreshBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Refreshing");
            pullToRefresh.Behaviors.Add(refreshBehavior);

            listView = new SfListView
            {
                AllowSwiping = true,
                AutoFitMode = AutoFitMode.Height,
                FocusBorderThickness = new Thickness(0),
                IsScrollBarVisible = true,
                IsStickyHeader = true
            };
            listView.ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100;
            listView.ItemSpacing = new Thickness(0);
            listView.SetBinding(SfListView.ItemsSourceProperty, "TransferIn");
            listView.SetBinding(SfListView.LoadMoreCommandProperty, "LoadMoreItemsCommand");
            listView.SetBinding(SfListView.LoadMoreCommandParameterProperty, new Binding(".", source: listView));
            listView.LoadMoreOption = LoadMoreOption.AutoOnScroll;
            listView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.SingleDeselect;
            listView.Style = (Style)Application.Current.Resources["SfListView"];
            listView.SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200;
            listView.SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100;

            var tappedBehavior = new EventToCommandBehavior();
            tappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TransferInTappedCommand");
            tappedBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            tappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            listView.Behaviors.Add(tappedBehavior);

            var swipeBehavior = new EventToCommandBehavior();
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
            swipeBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            listView.Behaviors.Add(swipeBehavior);

            RightSwipeTemplate = CreateRightSwipeTemplate();
            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = CreateItemTemplate();

            pullToRefresh.PullableContent = listView;
            contentLayout.Children.Add(pullToRefresh);
            grid.Children.Add(contentLayout);

            Content = grid;
        }

        /// <summary>
        /// Builds the view shown when a row is swiped right: a red tile with a delete icon that
        /// runs the delete command on tap.
        /// </summary>
        private DataTemplate CreateRightSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                var deleteTap = new TapGestureRecognizer();
                // The template's own binding context is the swiped item, so the command is taken
                // from the list's BindingContext instead, and the list itself is passed as
                // parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteCommand", source: listView));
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
                deleteGrid.GestureRecognizers.Add(deleteTap);
                deleteGrid.Children.Add(imageGrid);

                // Frame shadow is on only for Android and UWP. On iOS, for example, the default
                // case sets it false.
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

                // Margin 1 and padding 2 match the outer grid of the item template, so the swipe
                // view lines up with the row it covers.
                var root = new Grid
                {
                    Margin = new Thickness(1d),
                    Padding = new Thickness(2d)
                };
                root.Children.Add(frame);
                return root;
            });
        }

        /// <summary>
        /// Builds the row of a transfer in: warehouses, date and number on the left; the transfer
        /// out number and the status on the right.
        /// </summary>
        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var left = new StackLayout { Orientation = StackOrientation.Vertical };
                left.Children.Add(CreateItemLabel("FromWarehouseName", "From: {0}", true));
                left.Children.Add(CreateItemLabel("ToWarehouseName", "To: {0}", false));
                var date = new Label { FontSize = 14, TextColor = Color.Black };
                // The date first goes through the UtcToLocalDateTimeConverter resource, then is
                // shown as day-month-year with dashes.
                date.SetBinding(Label.TextProperty, new Binding("Date", converter: Application.Current.Resources["UtcToLocalDateTimeConverter"] as IValueConverter, stringFormat: "{0:dd-MM-yyyy}"));
                left.Children.Add(date);

                var right = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.End };
                right.Children.Add(CreateItemLabel("Number", "{0}", false));
                // The nested path reads Number from the item's TransferOut object.
                right.Children.Add(CreateItemLabel("TransferOut.Number", "T.O. #: {0}", false));
                var status = new Label { FontSize = 14, TextColor = Color.OrangeRed };
                // Status is displayed through the EnumDescriptionConverter resource rather than
                // its raw value.
                status.SetBinding(Label.TextProperty, new Binding("Status", converter: Application.Current.Resources["EnumDescriptionConverter"] as IValueConverter));
                right.Children.Add(status);

                // Two equal star columns split the row in half: details on the left, identifiers
                // and status on the right.
                var grid = new Grid { Padding = new Thickness(10), RowSpacing = 0 };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.Children.Add(left, 0, 0);
                grid.Children.Add(right, 1, 0);

                var frame = new Frame
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(1),
                    CornerRadius = 2,
                    HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                    OutlineColor = Color.White,
                    Content = grid
                };
                return new ViewCell { View = new Grid { Margin = new Thickness(1), Padding = new Thickness(2), BackgroundColor = Color.FromRgb(240, 240, 240), Children = { frame } } };
            });
        }

        /// <summary>
        /// Binds Text to path through format. For example, path FromWarehouseName with value Main
        /// and format "From: {0}" shows "From: Main". Bold is set only for the source warehouse
        /// line.
        /// </summary>
        private static Label CreateItemLabel(string path, string format, bool bold)
        {
            var label = new Label { FontSize = 14, TextColor = Color.Black, FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None };
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
            return label;
        }
    }
}
