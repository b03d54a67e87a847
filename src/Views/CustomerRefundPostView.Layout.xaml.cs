/*
 * Builds the page in code as a swipeable, multi-select list of refund detail rows.
 */
using Newtonsoft.Json;

using Syncfusion.ListView.XForms;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;

using LorroTix.Behaviors;
using LorroTix.Controls;

namespace LorroTix.Views
{
	public partial class CustomerRefundPostView : ContentPage
	{
		private CustomerRefundPostView CustomerRefundForm;
		private SfListView listView;
		private DataTemplate RightSwipeTemplate;

		/// <summary>
		/// Swipe and tap events reach bound view-model commands through a shared converter
		/// resource.
		/// </summary>
		private void InitializeComponent()
		{
			CustomerRefundForm = this;

			NavigationPage.SetBackButtonTitle(this, "Back");
			SetBinding(TitleProperty, new Binding("PageTitle"));

			listView = new SfListView
			{
				Padding = new Thickness(10, 10, 10, 10),
				AllowSwiping = true,
				AutoFitMode = AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d,
				ItemSpacing = new Thickness(0),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				Style = (Style)Application.Current.Resources["SfListView"],
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d,
			};
			listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("CustomerRefund.CustomerRefundDetails"));

			listView.HeaderTemplate = new DataTemplate(LoadHeaderTemplate);

			var swipeBehavior = new EventToCommandBehavior();
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SwipeCommand"));
			swipeBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
			swipeBehavior.EventName = "Swiping";
			listView.Behaviors.Add(swipeBehavior);

			var itemTappedBehavior = new EventToCommandBehavior();
			itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("CustomerRefundDetailCommand"));
			itemTappedBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
			itemTappedBehavior.EventName = "ItemTapped";
			listView.Behaviors.Add(itemTappedBehavior);

			RightSwipeTemplate = CreateDeleteTemplate();
			listView.RightSwipeTemplate = RightSwipeTemplate;

			listView.ItemTemplate = new DataTemplate(new RefundItemTemplate().LoadDataTemplate);

			listView.FooterTemplate = new DataTemplate(CreateRefundTotalsCell);

			Content = listView;
		}
	}
}
