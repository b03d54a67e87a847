/*
 * Builds the invoice page in code: a search bar above a pull-to-refresh list whose refresh,
 * paging, tap and swipe events run bound commands.
 */
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class SaleInvoiceListView : ContentPage
    {
        private SfPullToRefresh pullToRefresh;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// Bindings name paths only, so they resolve against whatever binding context the page
        /// later receives.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Sale Invoices";
            BackgroundImage = "darktexture.jpg";
            NavigationPage.SetBackButtonTitle(this, "Back");

            var addItem = new ToolbarItem { Text = "Add" };
            addItem.SetBinding(MenuItem.CommandProperty, "AddCommand");
            ToolbarItems.Add(addItem);

            var grid = new Grid { RowSpacing = 0d };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var searchLayout = new StackLayout { BackgroundColor = Color.Default };
            var searchBar = new SearchBar
            {
                FontSize = 12d,
                Placeholder = "Search",
                PlaceholderColor = new OnPlatform<Color> { Android = Color.Black, iOS = Color.Black },
                BackgroundColor = new OnPlatform<Color> { Android = Color.White, iOS = Color.White },
                TextColor = new OnPlatform<Color> { Android = Color.Black, iOS = Color.Black },
                CancelButtonColor = new OnPlatform<Color> { Android = Color.Black, iOS = Color.Black }
            };
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "FilterCommand");
            searchBar.SetBinding(SearchBar.TextProperty, "filter", BindingMode.TwoWay);
            searchLayout.Children.Add(searchBar);
            grid.Children.Add(searchLayout);

            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(contentLayout, 1);

            var noRecordLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "No record found"
            };
            noRecordLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");
            contentLayout.Children.Add(noRecordLabel);

            pullToRefresh = new SfPullToRefresh
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsRefreshing = false,
                PullingThreshold = 150d,
                TransitionMode = TransitionType.SlideOnTop,
                VerticalOptions = LayoutOptions.FillAndExpand,
                StyleId = "pullToRefresh"
            };

            var refreshBehavior = new EventToCommandBehavior { EventName = "Refreshing" };
            refreshBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "RefreshCommand");
            refreshBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding(".", source: pullToRefresh));
            pullToRefresh.Behaviors.Add(refreshBehavior);

            listView = new SfListView
            {
                AllowSwiping = true,
                AutoFitMode = AutoFitMode.Height,
                FocusBorderThickness = new Thickness(0d),
                IsScrollBarVisible = true,
                IsStickyHeader = true,
                ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d,
                ItemSpacing = new Thickness(0d),
                LoadMoreOption = LoadMoreOption.AutoOnScroll,
                SelectionMode = SelectionMode.Multiple,
                Style = (Style)Application.Current.Resources["SfListView"],
                SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d,
                SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d,
                StyleId = "listView"
            };
            listView.SetBinding(SfListView.ItemsSourceProperty, "SaleInvoice");
            listView.SetBinding(SfListView.LoadMoreCommandProperty, "LoadMoreItemsCommand");
            listView.SetBinding(SfListView.LoadMoreCommandParameterProperty, new Binding(".", source: listView));

            var listConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];

            var tappedBehavior = new EventToCommandBehavior
            {
                EventArgsConverter = listConverter,
                EventName = "ItemTapped"
            };
            tappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SaleInvoiceTappedCommand");
            listView.Behaviors.Add(tappedBehavior);

            var swipingBehavior = new EventToCommandBehavior
            {
                EventArgsConverter = listConverter,
                EventName = "Swiping"
            };
            swipingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
            listView.Behaviors.Add(swipingBehavior);

            RightSwipeTemplate = CreateRightSwipeTemplate();
            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = new DataTemplate(new InvoiceItemTemplate().LoadDataTemplate);

            pullToRefresh.PullableContent = listView;
            contentLayout.Children.Add(pullToRefresh);
            grid.Children.Add(contentLayout);

            Content = grid;
        }
    }
}
