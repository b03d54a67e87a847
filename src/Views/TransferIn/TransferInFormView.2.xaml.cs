#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
using System.Threading.Tasks;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Behaviors;
using LorroTix.Models;
using LorroTix;

namespace LorroTix.Views.TransferIn
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransferInFormView : ContentPage
	{
		/// <summary>
		/// Holds this page so the header, swipe and item templates can reach it through their root
		/// field.
		/// </summary>
		private TransferInFormView TransferInForm;
		private SfListView listView;
		private DataTemplate RightSwipeTemplate;
		private SfPopupLayout Confirmation;

		public TransferInFormView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds the page in code: a detail list with swipe and tap bound to view-model commands,
		/// then the confirmation popup below it.
		/// </summary>
		private void InitializeComponent()
		{
			TransferInForm = this;

			SetBinding(TitleProperty, "PageTitle");
			NavigationPage.SetBackButtonTitle(this, "Back");

			var rootLayout = new StackLayout();

			listView = new SfListView
			{
				AllowSwiping = true,
				AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.DynamicHeight,
				FocusBorderThickness = new Thickness(0),
				IsScrollBarVisible = false,
				IsStickyHeader = false,
				ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
				ItemSpacing = new Thickness(0),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
				SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
			};
			listView.SetValue(Layout.PaddingProperty, new Thickness(10, 10, 10, 10));
			listView.SetBinding(SfListView.ItemsSourceProperty, "TransferIn.TransferInDetails");

			listView.HeaderTemplate = new DataTemplate(new ListHeaderTemplate { root = this }.LoadDataTemplate);

			var swipeBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"],
				EventName = "Swiping"
			};
			swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
			listView.Behaviors.Add(swipeBehavior);

			var tapBehavior = new EventToCommandBehavior
			{
				EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"],
				EventName = "ItemTapped"
			};
			tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TransferInDetailCommand");
			listView.Behaviors.Add(tapBehavior);

			RightSwipeTemplate = new DataTemplate(new RightSwipeItemTemplate { root = this }.LoadDataTemplate);
			listView.RightSwipeTemplate = RightSwipeTemplate;

			listView.ItemTemplate = new DataTemplate(new ListItemTemplate { root = this }.LoadDataTemplate);

			rootLayout.Children.Add(listView);

			var popupView = new PopupView
			{
				AcceptButtonText = "Allow",
				AppearanceMode = Syncfusion.XForms.PopupLayout.AppearanceMode.TwoButton,
				DeclineButtonText = "Deny",
				HeaderHeight = 35,
				HeightRequest = 600,
				ShowCloseButton = false,
				WidthRequest = 500
			};
			popupView.HeaderTemplate = new DataTemplate(new PopupHeaderTemplate { root = this }.LoadDataTemplate);
			popupView.ContentTemplate = new DataTemplate(new PopupContentTemplate { root = this }.LoadDataTemplate);

			Confirmation = new SfPopupLayout
			{
				PopupView = popupView
			};

			rootLayout.Children.Add(Confirmation);

			Content = rootLayout;
		}
	}
}
