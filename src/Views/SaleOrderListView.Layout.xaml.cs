/*
 * Builds the sale order page in code. It has an Add toolbar item, a search bar in an auto-height
 * top row, and a star row. That row holds a "No record found" label above a pull-to-refresh
 * control that wraps a swipeable, multi-select list. Each interactive part is wired only by
 * bindings to the page's binding context. That context must expose AddCommand, FilterCommand,
 * RefreshCommand, LoadMoreItemsCommand, SaleOrderTappedCommand, SwipeCommand, SaleOrder, filter
 * and NoRecordExist.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;

using LorroTix.Behaviors;

namespace LorroTix.Views
{
	public partial class SaleOrderListView : ContentPage
	{
		private void InitializeComponent ()
		{
			Title = "Sale Orders";
			BackgroundImage = "darktexture.jpg";
			NavigationPage.SetBackButtonTitle(this, "Back");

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
			// Binding paths match property names exactly, so the context needs a property spelled
			// "filter". TwoWay pushes typed text back to that property.
			searchBar.SetBinding(SearchBar.TextProperty, "filter", BindingMode.TwoWay);
			searchLayout.Children.Add(searchBar);
			// No Grid.SetRow call here, so the search layout sits in row 0 by default.
			grid.Children.Add(searchLayout);

			var listLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Row 1 is the star row, so the list area takes all height left after the search bar.
			Grid.SetRow(listLayout, 1);

			var noRecordLabel = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "No record found"
			};
			// The label stays in the layout above the refresh control and shows only while
			// NoRecordExist is true.
			noRecordLabel.SetBinding(VisualElement.IsVisibleProperty, "NoRecordExist");
			listLayout.Children.Add(noRecordLabel);

			pullToRefresh = new SfPullToRefresh
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsRefreshing = false,
				PullingThreshold = 150,
				TransitionMode = TransitionType.Push,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			var refreshBehavior = new EventToCommandBehavior { EventName = "Refreshing" };
			refreshBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "RefreshCommand");
			// A "." path with the control as source makes the refresh command receive the
			// SfPullToRefresh itself as its parameter.
			refreshBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding(".", source: pullToRefresh));
			pullToRefresh.Behaviors.Add(refreshBehavior);

			// Device idiom picks the sizes. ItemSize is 110 on desktop and 100 elsewhere. Swipe
			// offset and threshold are 100 and 50 on phones, 200 and 100 otherwise, so the
			// threshold is always half the offset.
			listView = new SfListView
			{
				AllowSwiping = true,
				AutoFitMode = AutoFitMode.Height,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = true,
				IsStickyHeader = true,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				ItemSpacing = new Thickness(0),
				LoadMoreOption = LoadMoreOption.AutoOnScroll,
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				Style = (Style)Application.Current.Resources["SfListView"],
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
			};
			listView.SetBinding(SfListView.ItemsSourceProperty, "SaleOrder");
			listView.SetBinding(SfListView.LoadMoreCommandProperty, "LoadMoreItemsCommand");
			// Likewise the load-more command receives the list view itself.
			listView.SetBinding(SfListView.LoadMoreCommandParameterProperty, new Binding(".", source: listView));

			// The indexer throws if this resource key is missing. One converter instance serves
			// both the tapped and swiping behaviors.
			var listConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];

			var tappedBehavior = new EventToCommandBehavior { EventName = "ItemTapped", EventArgsConverter = listConverter };
			tappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SaleOrderTappedCommand");
			listView.Behaviors.Add(tappedBehavior);

			var swipingBehavior = new EventToCommandBehavior { EventName = "Swiping", EventArgsConverter = listConverter };
			swipingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
			listView.Behaviors.Add(swipingBehavior);

			// The template is kept in the page's RightSwipeTemplate member as well as set on the
			// list.
			RightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);
			listView.RightSwipeTemplate = RightSwipeTemplate;
			listView.ItemTemplate = new DataTemplate(new SaleOrderItemTemplate(this).LoadDataTemplate);

			// The list only appears once it is the refresh control's content and that control is
			// added below the label.
			pullToRefresh.PullableContent = listView;
			listLayout.Children.Add(pullToRefresh);
			grid.Children.Add(listLayout);

			Content = grid;
		}
	}
}
