/*
 * Builds the invoice page in code: a swipeable detail list whose swipes and taps invoke bound
 * commands, with a confirmation popup below it.
 */
using Xamarin.Forms;

using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;
using Syncfusion.XForms.PopupLayout;

namespace LorroTix.Views
{
	public partial class PurchaseInvoiceFormView : ContentPage
	{
		private PurchaseInvoiceFormView PurchaseInvoiceForm;
		private SfListView listView;
		private DataTemplate RightSwipeTemplate;
		private SfPopupLayout Confirmation;

		/// <summary>
		/// Bindings resolve against the page's BindingContext, which needs PageTitle,
		/// PurchaseInvoice, SwipeCommand and PurchaseInvoiceDetailCommand.
		/// </summary>
		private void InitializeComponent()
		{
			PurchaseInvoiceForm = this;
			StyleId = "PurchaseInvoiceForm";
			this.SetBinding(TitleProperty, new Binding("PageTitle"));
			NavigationPage.SetBackButtonTitle(this, "Back");

			var listConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];

			listView = new SfListView
			{
				StyleId = "listView",
				AllowSwiping = true,
				AutoFitMode = AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				ItemSpacing = new Thickness(0),
				SelectionMode = SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
			};
			listView.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10, 10, 10, 10));
			listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("PurchaseInvoice.PurchaseInvoiceDetails"));
			listView.HeaderTemplate = CreateHeaderTemplate();

			var swipeBehavior = new EventToCommandBehavior
			{
				EventName = "Swiping",
				EventArgsConverter = listConverter
			};
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SwipeCommand"));
			listView.Behaviors.Add(swipeBehavior);

			var itemTappedBehavior = new EventToCommandBehavior
			{
				EventName = "ItemTapped",
				EventArgsConverter = listConverter
			};
			itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PurchaseInvoiceDetailCommand"));
			listView.Behaviors.Add(itemTappedBehavior);

			RightSwipeTemplate = CreateDeleteSwipeTemplate();
			listView.RightSwipeTemplate = RightSwipeTemplate;
			listView.ItemTemplate = CreateDetailItemTemplate();
			listView.FooterTemplate = new DataTemplate(CreateTotalsCell);

			var popupView = new PopupView
			{
				AcceptButtonText = "Allow",
				AppearanceMode = AppearanceMode.TwoButton,
				DeclineButtonText = "Deny",
				HeaderHeight = 35,
				HeightRequest = 600,
				ShowCloseButton = false,
				WidthRequest = 500
			};
			popupView.HeaderTemplate = new DataTemplate(new ConfirmationTitleTemplate().LoadDataTemplate);
			popupView.ContentTemplate = new DataTemplate(new ConfirmationContentTemplate().LoadDataTemplate);

			Confirmation = new SfPopupLayout
			{
				StyleId = "Confirmation",
				PopupView = popupView
			};

			var layout = new StackLayout();
			layout.Children.Add(listView);
			layout.Children.Add(Confirmation);

			Content = layout;
		}
	}
}
