/*
 * Builds the quotation page in code: a swipeable, multi-select list of quotation details bound to
 * the view model, with a Yes/No confirmation popup, and stores both in fields.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Controls;
using LorroTix.ViewModels;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
	public partial class SaleQuotationFormView : ContentPage
	{
		/// <summary>
		/// Swipes and taps reach SwipeCommand and SaleQuotationDetailCommand through behaviors, so
		/// the application resources must define LocalSyncfusionListConverter; otherwise its lookup
		/// throws.
		/// </summary>
		private void InitializeComponent()
		{
			this.SetBinding(Page.TitleProperty, "PageTitle");

			var layout = new StackLayout();

			var list = new SfListView
			{
				AllowSwiping = true,
				AutoFitMode = AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				ItemSpacing = new Thickness(0),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
			};
			list.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10));
			list.SetBinding(SfListView.ItemsSourceProperty, "SaleQuotation.SaleQuotationDetails");
			list.HeaderTemplate = new DataTemplate(CreateListHeader);

			var swipeBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"]
			};
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
			swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
			list.Behaviors.Add(swipeBehavior);

			var tapBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"]
			};
			tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SaleQuotationDetailCommand");
			tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
			list.Behaviors.Add(tapBehavior);

			var rightSwipe = CreateDeleteItemTemplate();
			list.RightSwipeTemplate = rightSwipe;
			list.ItemTemplate = new DataTemplate(LoadItemTemplate);
			list.FooterTemplate = new DataTemplate(CreateTotalsCell);

			layout.Children.Add(list);

			var popupView = new PopupView
			{
				AcceptButtonText = "Yes",
				AppearanceMode = AppearanceMode.TwoButton,
				DeclineButtonText = "No",
				HeaderHeight = 35,
				HeightRequest = 600,
				ShowCloseButton = false,
				WidthRequest = 500,
				HeaderTemplate = new DataTemplate(LoadConfirmationPopupHeader),
				ContentTemplate = new DataTemplate(LoadConfirmationPopupContent)
			};

			var popup = new SfPopupLayout
			{
				PopupView = popupView
			};
			layout.Children.Add(popup);

			SaleQuotationForm = this;
			listView = list;
			RightSwipeTemplate = rightSwipe;
			Confirmation = popup;

			Content = layout;
		}
	}
}
