/*
 * Builds the invoice list page in code: a search bar above a pull-to-refresh list, with search,
 * refresh, tap, swipe and load-more bound to binding-context commands.
 */
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
    public partial class PurchaseInvoiceListView : ContentPage
    {
        private SfPullToRefresh pullToRefresh;
        private SfListView listView;
        /// <summary>
        /// Registered in the page's name scope under this same name, alongside both controls, so
        /// name lookups find it.
        /// </summary>
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// Builds the page in code.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Purchase Invoices";
            NavigationPage.SetBackButtonTitle(this, "Back");
            SetValue(Page.BackgroundImageProperty, "darktexture.jpg");

            var addItem = new ToolbarItem { Text = "Add" };
            addItem.SetBinding(MenuItem.CommandProperty, "AddCommand");
            ToolbarItems.Add(addItem);

            var grid = new Grid { RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var searchLayout = new StackLayout { BackgroundColor = new OnPlatform<Color>() };
            var searchBar = new SearchBar
            {
                FontSize = 12,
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
                PullingThreshold = 150,
                TransitionMode = TransitionType.Push,
                VerticalOptions = LayoutOptions.FillAndExpand,
                StyleId = "pullToRefresh"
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
                IsStickyHeader = true,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
                ItemSpacing = new Thickness(0),
                LoadMoreOption = LoadMoreOption.AutoOnScroll,
                Style = (Style)Application.Current.Resources["SfListView"],
                SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
                SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100,
                StyleId = "listView"
            };
            listView.SetBinding(SfListView.ItemsSourceProperty, "PurchaseInvoice");
            listView.SetBinding(SfListView.LoadMoreCommandProperty, "LoadMoreItemsCommand");
            listView.SetBinding(SfListView.LoadMoreCommandParameterProperty, new Binding(".", source: listView));

            var listConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];

            var tappedBehavior = new EventToCommandBehavior();
            tappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PurchaseInvoiceTappedCommand");
            tappedBehavior.EventArgsConverter = listConverter;
            tappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            listView.Behaviors.Add(tappedBehavior);

            var swipeBehavior = new EventToCommandBehavior();
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
            swipeBehavior.EventArgsConverter = listConverter;
            swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            listView.Behaviors.Add(swipeBehavior);

            RightSwipeTemplate = CreateRightSwipeTemplate();
            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = new DataTemplate(LoadItemTemplate);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("pullToRefresh", pullToRefresh);
            nameScope.RegisterName("listView", listView);
            nameScope.RegisterName("RightSwipeTemplate", RightSwipeTemplate);

            pullToRefresh.PullableContent = listView;
            contentLayout.Children.Add(pullToRefresh);
            grid.Children.Add(contentLayout);

            Content = grid;
        }
    }
}
