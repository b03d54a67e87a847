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
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        public TransferInListView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// Templates receive the page, list and layouts through parentValues, so those must exist
        /// before assignment.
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

            var rightSwipeLoader = new RightSwipeTemplateLoader { root = this };
            RightSwipeTemplate = new DataTemplate(rightSwipeLoader.LoadDataTemplate);
            rightSwipeLoader.parentValues = new object[] { RightSwipeTemplate, listView, pullToRefresh, contentLayout, grid, this };
            listView.RightSwipeTemplate = RightSwipeTemplate;

            var itemLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, listView, pullToRefresh, contentLayout, grid, this };
            listView.ItemTemplate = itemTemplate;

            pullToRefresh.PullableContent = listView;
            contentLayout.Children.Add(pullToRefresh);
            grid.Children.Add(contentLayout);

            Content = grid;
        }
    }
}
